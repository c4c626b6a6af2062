// The UI framework (FENRIREX.ViewController, InteractableElement, ListView, HorizontalListViewController), the popups and the screen fade.
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using Xunit;

public class UiFrameworkTests
{
    /// <summary>
    /// Shared by RecordingScreen and RecordingTransition, which are nested types and cannot reach a
    /// test's locals. It is static, so a test must clear it before recording. The assembly
    /// attribute in TestEngine.cs turns off parallel tests, so no two tests write to it at once.
    /// </summary>
    static readonly List<string> log = new List<string>();

    // Only for the order of the transition hooks, which no screen of the game records.
    class RecordingScreen : ViewController
    {
        /// <summary>
        /// Each entry is prefixed with the screen's name, so the order assertion can tell the
        /// outgoing screen from the incoming one.
        /// </summary>
        protected override void WillTransitionIn() { log.Add(name + " WillTransitionIn"); }
        protected override void DidTransitionIn() { log.Add(name + " DidTransitionIn"); }
        protected override void WillTransitionOut() { log.Add(name + " WillTransitionOut"); }
        protected override void DidTransitionOut() { log.Add(name + " DidTransitionOut"); }
    }

    class RecordingTransition : Transition
    {
        /// <summary>
        /// Logs under the name of the screen the transition runs on. Its start and finished entries
        /// should fall between that screen's WillTransitionIn and DidTransitionIn.
        /// </summary>
        public override void OnTransitionStart(ViewController viewController) { log.Add(viewController.name + " start"); }
        public override void OnTransitionFinished(ViewController viewController) { log.Add(viewController.name + " finished"); }
    }

    // The least carousel: rows named by index, a tapped cell scrolls to the selection as the game's carousels do.
    class Carousel : HorizontalListViewController<ListViewCell>
    {
        /// <summary>
        /// Public so a test can shrink it and then call UpdateList again.
        /// </summary>
        public int rows = 5;
        /// <summary>
        /// Each index the list requests, in the order requested. The test expects one request per
        /// row, counting up from 0.
        /// </summary>
        public readonly List<int> cellsAsked = new List<int>();

        public override void Start()
        {
            // The list is taken from the child named tbl_rows and assigned before base.Start runs.
            // The list is then filled with UpdateList.
            listView = FindChildWithName<ListView>("tbl_rows");
            base.Start();
            listView.UpdateList();
        }

        public ListView List { get { return listView; } }
        public int Selected { get { return selectedIndex; } }
        /// <summary>
        /// Tests poll this with RunUntil to wait until a scroll has ended.
        /// </summary>
        public bool Scrolling { get { return IsTransitioning; } }
        public void Scroll(int index) { ScrollToIndex(index, true, false); }

        protected override int NumberOfRowsForListView(ListView listView) { return rows; }

        protected override ListViewCell CellForRowAtIndex(ListView listView, int index)
        {
            cellsAsked.Add(index);
            ListViewCell cell = listView.DequeueOrCreateListViewCell(CellPrefab);
            // Naming the cell by its index lets OnCellSelected parse the row back, and lets the
            // test find cell "3" with FindChild.
            cell.name = index.ToString();
            return cell;
        }

        protected override void OnCellSelected(ListView listView, ListViewCell cell)
        {
            // For example, a click on the cell named "3" scrolls to index 3.
            ScrollToIndex(int.Parse(cell.name), true, false);
        }
    }

    /// <summary>
    /// Creates and shows an alert, then runs one frame before returning it to be tapped.
    /// </summary>
    static AlertPopupViewController ShowAlert(AlertPopupViewController.AlertPopupButtonDelegate callback)
    {
        AlertPopupViewController alert = AlertPopupViewController.CreatePopup();
        alert.Show("TITLE", "TYPE", "MESSAGE", callback);
        Engine.Frame();
        return alert;
    }

    [Fact]
    public void TapReachesTheHandlerUnlessTheScreenTransitionsOrRefusesInput()
    {
        TestEngine.Start();
        int oks = 0;
        AlertPopupViewController alert = ShowAlert(a => oks++);

        Assert.True(Engine.Tap("btn_popup_ok"));
        Assert.Equal(1, oks);

        // With interaction turned off, the tap must not reach the callback, so the count stays at
        // 1.
        alert.allowsUserInteraction = false;
        Engine.Tap("btn_popup_ok");
        Assert.Equal(1, oks);

        alert.allowsUserInteraction = true;
        // Starting a transition away from the alert puts it mid-transition. A tap is then ignored
        // even though interaction is allowed again.
        alert.TransitionToViewController((ViewController)Engine.CreateBlank(typeof(ConfirmPopupViewController), false));
        Engine.Tap("btn_popup_ok");
        Assert.Equal(1, oks);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TransitionSwitchesScreensAndCallsTheHooksInOrder()
    {
        TestEngine.Start();
        log.Clear();
        var from = (RecordingScreen)Engine.CreateBlank(typeof(RecordingScreen), true);
        var to = (RecordingScreen)Engine.CreateBlank(typeof(RecordingScreen), false);
        from.name = "from";
        to.name = "to";
        // An In transition in Sequential style on the target. The expected log shows that both of
        // from's out hooks complete before to's in hooks begin.
        RecordingTransition fade = to.gameObject.AddComponent<RecordingTransition>();
        fade.transitionType = Transition.TransitionType.In;
        fade.transitionStyle = Transition.TransitionStyle.Sequential;
        fade.idealDuration = 0.2f;

        from.TransitionToViewController(to);
        // Waits for the last hook, with 5 as the limit passed to RunUntil.
        Assert.True(Engine.RunUntil(() => log.Contains("to DidTransitionIn"), 5));

        Assert.Equal(new[] { "from WillTransitionOut", "from DidTransitionOut", "to WillTransitionIn", "to start", "to finished", "to DidTransitionIn" }, log);
        Assert.False(from.gameObject.activeSelf);
        Assert.True(to.gameObject.activeSelf);
        Assert.True(to.allowsUserInteraction);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DownAndUpMoveTheFocusByTabIndexSkippingMinusOne()
    {
        TestEngine.Start();
        var screen = (AlertPopupViewController)Engine.CreateBlank(typeof(AlertPopupViewController), false);
        // Children are added out of tab order, with one at -1, so the focus order must come from
        // tabIndex and never from child order.
        foreach (var (name, tabIndex) in new[] { ("second", 2), ("first", 0), ("none", -1), ("middle", 1) })
        {
            var go = new GameObject(name);
            go.transform.parent = screen.transform;
            go.AddComponent<InteractableElement>().tabIndex = tabIndex;
        }
        // With no default focus, nothing is selected at first, so the first Down lands on tabIndex
        // 0.
        screen.defaultFocus = null;
        screen.gameObject.SetActive(true);

        var focused = new List<string>();
        // Traced: Down goes to first (0), Down to middle (1), Tab to second (2), Down wraps to
        // first, and Up wraps back to second. The element at -1 is never visited.
        foreach (KeyCode key in new[] { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Tab, KeyCode.DownArrow, KeyCode.UpArrow })
        {
            Engine.PressKey(key);
            Engine.Frame();
            focused.Add(screen.CurrentlySelectedElement.name);
        }

        Assert.Equal(new[] { "first", "middle", "second", "first", "second" }, focused);
        Assert.True(screen.CurrentlySelectedElement.HasFocus);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CarouselAsksItsDataSourceAndScrollsACellToTheSelection()
    {
        TestEngine.Start();
        var carousel = (Carousel)Engine.CreateBlank(typeof(Carousel), true);
        // Cells are 300 wide, so cell n sits at x = n × 300. For example, cell 3 is at 900.
        carousel.cellPrefab.width = 300f;
        carousel.cellPrefab.height = 200f;
        Engine.Frame();

        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, carousel.cellsAsked);
        Transform list = carousel.List.transform;
        Assert.Equal(900f, list.FindChild("3").localPosition.x);

        // Simulates a click on cell 3. The scroll starts within the same call, so Scrolling is
        // already true.
        list.FindChild("3").SendMessage("OnClick");
        Assert.True(carousel.Scrolling);
        Assert.True(Engine.RunUntil(() => !carousel.Scrolling, 5));
        Assert.Equal(3, carousel.Selected);
        // The list moves by −900 so that cell 3, at 900, lands at x = 0.
        Assert.Equal(-900f, list.localPosition.x);

        // Fewer rows reuse the cells; an index past the end scrolls to the last row.
        carousel.rows = 2;
        carousel.List.UpdateList();
        // With 2 rows, index 7 is past the end and ends on index 1.
        carousel.Scroll(7);
        Assert.True(Engine.RunUntil(() => !carousel.Scrolling, 5));
        Assert.Equal(1, carousel.Selected);
        // The five cells from the first fill remain as children.
        Assert.Equal(5, list.childCount);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AlertOkCallsItsCallbackOnceOrElseHidesThePopup()
    {
        TestEngine.Start();
        int oks = 0;
        // The callback hides the alert itself. The second tap must not call it again, and after
        // 0.5 s the destroyed object compares equal to null through Unity's overloaded ==.
        AlertPopupViewController alert = ShowAlert(a => { oks++; a.Hide(); });
        Engine.Tap("btn_popup_ok");
        Engine.Tap("btn_popup_ok");
        Engine.Run(0.5f);
        Assert.Equal(1, oks);
        Assert.True(alert == null);

        // With no callback, OK hides the popup on its own.
        AlertPopupViewController plain = ShowAlert(null);
        Engine.Tap("btn_popup_ok");
        Engine.Run(0.5f);
        Assert.True(plain == null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LoadingPopupShowsTheProgressAndCancelCallsBack()
    {
        TestEngine.Start();
        int cancels = 0;
        LoadingPopupViewController popup = LoadingPopupViewController.CreatePopup();
        popup.Show("ONE TIME DANCE DOWNLOAD", "PROGRESS... {0}%", "DOWNLOADING", () => cancels++);
        Engine.Frame();

        // 0.456 shows as 45, not 46: the percentage is cut down, not rounded.
        popup.Progress = 0.456f;
        Assert.Equal("PROGRESS... 45%", popup.FindChildWithName<UILabel>("lbl_loading_popup_progress").text);
        Assert.True(Engine.Tap("btn_popup_cancel"));
        Assert.Equal(1, cancels);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASpinnerShownAgainWhileItFadesOutStays()
    {
        TestEngine.Start();
        SpinnerPopupViewController spinner = SpinnerPopupViewController.CreateSpinner();
        spinner.Show("LOADING");
        Engine.Run(0.5f);
        // Hide starts a fade-out, and one frame later Show is called again before that fade-out
        // can finish. The spinner must survive and end fully opaque.
        spinner.Hide();
        Engine.Frame();
        spinner.Show("SAVING");
        Engine.Run(0.5f);
        Assert.True(spinner != null);
        Assert.Equal(1f, spinner.GetComponent<UIPanel>().alpha);
    }

    [Fact]
    public void AScreenFadeOutStartedDuringAFadeInEndsCovered()
    {
        TestEngine.Start();
        // Starts fully covered and fades in over 1 s. After 0.2 s, a 0.3 s fade-out begins. Once
        // both would have ended, the cover must be opaque, so the fade-in must not resume.
        ScreenFade.Set(1f, Color.black);
        ScreenFade.Fadein(1f);
        Engine.Run(0.2f);
        ScreenFade.Fadeout(0.3f, Color.black);
        Engine.Run(1f);
        // Cleared first, so the alpha read afterwards can only come from ScreenFade's OnGUI.
        GUI.color = Color.clear;
        ScreenFade.Instance.SendMessage("OnGUI");
        Assert.Equal(1f, GUI.color.a);
    }
}
