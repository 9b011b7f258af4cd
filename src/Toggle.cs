/*
 * Switches a Windows Mobile form between normal and full-screen display. It calls SHFullScreen
 * from aygshell.dll to show or hide the taskbar, input-panel button and start icon, and it
 * detaches or restores the form's menu. Each toggle flips a private flag that records what it last
 * set, so the flags match the screen only if every change goes through this instance. ToggleFull
 * combines the separate toggles and calls each one only when its flag differs from the target
 * state.
 */
using System;
using System.Windows.Forms;

namespace NeverMap
{
    public class Toggle
    {
        // From aygshell.h
        public const UInt32 SHFS_SHOWTASKBAR = 0X0001;
        public const UInt32 SHFS_HIDETASKBAR = 0X0002;
        public const UInt32 SHFS_SHOWSIPBUTTON = 0X0004;
        public const UInt32 SHFS_HIDESIPBUTTON = 0X0008;
        public const UInt32 SHFS_SHOWSTARTICON = 0X0010;
        public const UInt32 SHFS_HIDESTARTICON = 0X0020;

        // P/Invoke declarations
        [System.Runtime.InteropServices.DllImport("aygshell.dll")]
        private static extern int SHFullScreen(
          IntPtr hwndRequester,
          UInt32 dwState);

        // Requires form to have menu already existing so that it may be restored
        private Form form;
        private MainMenu menu;
        private bool _formIsFullscreen = false;
        private bool _sipButtonIsVisible = true;
        private bool _startIconIsVisible = true;
        private bool _menuIsVisible = true;
        private bool _taskbarIsVisible = true;

        private bool bFull = false;

        // Constructor
        public Toggle(Form f)
        {
            this.form = f;
            // Captured once here; ToggleMenu later reassigns this same reference, so a menu given
            // to the form after construction is not what gets restored.
            this.menu = form.Menu;
        }

        // Toggle soft input button
        public void ToggleInput()
        {
            UInt32 sipFlag = _sipButtonIsVisible ?
              SHFS_HIDESIPBUTTON : SHFS_SHOWSIPBUTTON;
            SHFullScreen(form.Handle, sipFlag);
            _sipButtonIsVisible = !_sipButtonIsVisible;
        }

        // Toggle start icon
        public void ToggleStartIcon()
        {
            UInt32 startFlag = _startIconIsVisible ?
              SHFS_HIDESTARTICON : SHFS_SHOWSTARTICON;
            SHFullScreen(form.Handle, startFlag);
            _startIconIsVisible = !_startIconIsVisible;
        }

        // Toggle menu
        public void ToggleMenu()
        {
            form.Menu = _menuIsVisible ? null : menu;
            _menuIsVisible = !_menuIsVisible;
        }

        // Toggle fullscreen
        public void ToggleFullScreen()
        {
            if (_formIsFullscreen == true)
            {
                form.WindowState = FormWindowState.Normal;
                _taskbarIsVisible = true;
            }
            else
            {
                form.WindowState = FormWindowState.Maximized;
                // Maximizing only marks the taskbar as hidden here; no SHFullScreen call is made,
                // and only ToggleTaskbar sends a taskbar flag.
                _taskbarIsVisible = false;
            }
            _formIsFullscreen = !_formIsFullscreen;
        }

        // Toggle taskbar
        public void ToggleTaskbar()
        {
            // Returns without change unless the form is maximized, so the taskbar flag only flips
            // while in full-screen state.
            if (form.WindowState !=
              FormWindowState.Maximized)
            {
                return;
            }
            UInt32 flag = _taskbarIsVisible ?
              SHFS_HIDETASKBAR : SHFS_SHOWTASKBAR;
            SHFullScreen(form.Handle, flag);
            _taskbarIsVisible = !_taskbarIsVisible;
        }

        /// <summary>
        /// Drives all parts toward one target chosen by bFull: when false it maximizes, drops the
        /// menu and hides the input button; when true it restores each. The taskbar and start icon
        /// are left untouched.
        /// </summary>
        public void ToggleFull()
        {
            if (bFull == false)
            {
                if (_formIsFullscreen != true)
                {
                    ToggleFullScreen();
                }
                if (_menuIsVisible)
                {
                    ToggleMenu();
                }
                if (_sipButtonIsVisible == true)
                {
                    ToggleInput();
                }
            }
            else
            {
                if (_formIsFullscreen == true)
                {
                    ToggleFullScreen();
                }
                if (!_menuIsVisible)
                {
                    ToggleMenu();
                }
                if (_sipButtonIsVisible != true)
                {
                    ToggleInput();
                }
            }
            bFull = !bFull;
        }

        public bool isFull()
        {
            return bFull;
        }
    }
}
