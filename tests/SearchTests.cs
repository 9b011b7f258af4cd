/*
 * Covers the address search (menuItem3) and the place search (menuItem12). Results are listed with
 * two-digit numbers, and choosing one moves the main form's centre to fixed coordinates. Return on
 * the main form reopens the address search, and empty or unmatched queries give one message each.
 * The place search's more button pages through results until none remain.
 */
using System.Windows.Forms;
using NeverMap;
using Xunit;

public class SearchTests
{
    [Fact]
    public void AddressSearchMovesMapAndReturnReopensIt()
    {
        Ui.Run(ui =>
        {
            ui.When<SearchForm>(form =>
            {
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                text.Text = "중구 정동";
                // Return in the text box runs the search; both matches of 중구 정동 are listed,
                // numbered from 01.
                Ui.Key(text, Keys.Return);
                ListView list = Ui.Get<ListView>(form, "listBox");
                Assert.Equal(2, list.Items.Count);
                Assert.Equal(" 01. 서울특별시 중구 정동 5-1", list.Items[0].Text);
                Assert.Equal(" 02. 서울특별시 중구 정동 8-11", list.Items[1].Text);
                list.Items[1].Selected = true;
                // Return on the list picks the selected second match, so the centre becomes
                // 309365, 552020 and the start panel is hidden.
                Ui.Key(list, Keys.Return);
            });
            Ui.Click(ui.Main, "menuItem3");
            Assert.Equal(309365, ui.Main.posX);
            Assert.Equal(552020, ui.Main.posY);
            Assert.False(Ui.Get<Panel>(ui.Main, "startPanel").Visible);

            bool reopened = false;
            ui.When<SearchForm>(form => { reopened = true; ui.Close(form); });
            // After a search, Return on the main form opens the search screen again.
            Ui.Key(ui.Main, Keys.Return);
            Assert.True(reopened);
            Assert.Empty(ui.Messages);
        });
    }

    [Fact]
    public void AddressSearchAsksForQueryAndReportsNoMatch()
    {
        Ui.Run(ui =>
        {
            ui.When<SearchForm>(form =>
            {
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                // A query of one space must give the ask message, then 부산광역시 the no-result one, in
                // that order.
                text.Text = " ";
                Ui.Key(text, Keys.Return);
                text.Text = "부산광역시";
                Ui.Key(text, Keys.Return);
                ui.Close(form);
            });
            Ui.Click(ui.Main, "menuItem3");
            Assert.Equal(new[] { "검색어를 입력하세요.", "검색결과가 없습니다." }, ui.Messages);
        });
    }

    [Fact]
    public void PlaceSearchListsDetailsPagesAndMovesMap()
    {
        Ui.Run(ui =>
        {
            // display = 3 makes pages of three here: 3 results, then 6, then all 8, after which
            // more is disabled.
            ui.Main.display = 3;
            ui.When<LocalSearchForm>(form =>
            {
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                ListBox list = Ui.Get<ListBox>(form, "listBox");
                Button more = Ui.Get<Button>(form, "moreSearchBtn");
                text.Text = "역";
                Ui.Key(text, Keys.Return);
                Assert.Equal(3, list.Items.Count);
                Assert.Equal(" 01. 서울역", list.Items[0]);
                // Without a selection step, the labels already show the first result's address,
                // phone and description.
                Assert.Equal("서울특별시 중구 봉래동2가 122", Ui.Get<Label>(form, "addressLabel").Text);
                Assert.Equal("02-000-0005", Ui.Get<Label>(form, "phoneLabel").Text);
                Assert.Equal("기차역", Ui.Get<Label>(form, "descLabel").Text);
                Assert.True(more.Enabled);
                more.PerformClick();
                Assert.Equal(6, list.Items.Count);
                // After paging, the first new item, index 3, is selected.
                Assert.Equal(3, list.SelectedIndex);
                more.PerformClick();
                Assert.Equal(8, list.Items.Count);
                Assert.False(more.Enabled);

                // Searching again restarts paging and re-enables more; editing the text disables
                // it until the next search.
                Ui.Key(text, Keys.Return);
                Assert.True(more.Enabled);
                text.Text = "역사";
                Assert.False(more.Enabled);

                list.SelectedIndex = 2;
                Ui.Key(list, Keys.Return);
            });
            Ui.Click(ui.Main, "menuItem12");
            Assert.Equal(306259, ui.Main.posX);
            Assert.Equal(550867, ui.Main.posY);
            Assert.Empty(ui.Messages);
        });
    }

    [Fact]
    public void PlaceSearchDoesNotRestoreSelectionAfterSearchFindingNothing()
    {
        Ui.Run(ui =>
        {
            ui.Main.display = 3;
            ui.When<LocalSearchForm>(form =>
            {
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                ListBox list = Ui.Get<ListBox>(form, "listBox");
                text.Text = "역";
                Ui.Key(text, Keys.Return);
                // The only message allowed is the no-result one from the query 없는곳.
                ui.ToggleBackAfterSearchFindingNothing(form, text, list, "없는곳");
                ui.Close(form);
            });
            Ui.Click(ui.Main, "menuItem12");
            Assert.Equal(new[] { "검색결과가 없습니다." }, ui.Messages);
        });
    }

    [Fact]
    public void MoreIsOfferedWhileOneResultRemains()
    {
        Ui.Run(ui =>
        {
            // With pages of seven and eight results, one result is left after the first page, and
            // more must still be offered for it.
            ui.Main.display = 7;
            ui.When<LocalSearchForm>(form =>
            {
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                Button more = Ui.Get<Button>(form, "moreSearchBtn");
                text.Text = "역";
                Ui.Key(text, Keys.Return);
                Assert.Equal(7, Ui.Get<ListBox>(form, "listBox").Items.Count);
                Assert.True(more.Enabled);
                more.PerformClick();
                Assert.Equal(" 08. 시청역", Ui.Get<ListBox>(form, "listBox").Items[7]);
                Assert.False(more.Enabled);
                ui.Close(form);
            });
            Ui.Click(ui.Main, "menuItem12");
        });
    }
}
