/* Stand-in for the device shell library aygshell.dll, which hides the on-screen keyboard button
 * and the task bar. There is no such shell here: SHFullScreen does nothing and reports success.
 * Built as libaygshell.so beside the program; the program's .config maps aygshell.dll to it. */
int SHFullScreen(void *hwnd, unsigned int state)
{
    (void)hwnd;
    (void)state;
    return 1;
}
