/*
 * Renders a date-and-time picker: a read-only text box that, when clicked, opens a dropdown with
 * month and year selects, a day grid, hour/minute/second inputs (plus an AM/PM toggle in
 * twelve-hour mode) and Cancel/Accept buttons. An incoming Value is split into year, month, day
 * and time fields in OnParametersSet, and assigning Year or Month rebuilds the day grid. Accept
 * puts those fields back together as a DateTime and reports it through ValueChanged. After the
 * first render a JavaScript module is imported and given the Id and a .NET reference, through
 * which script can call HideDatePicker; both are released in DisposeAsync. OnInitialized must run
 * before any Value is applied, because the month lookup relies on the month list it builds.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using SelreDor.UI.Components.Buttons;
using SelreDor.UI.Components.Configurations;
using SelreDor.UI.Components.Inputs;
using System.Globalization;

namespace SelreDor.UI.Components.Inputs
{
    public class InputDate : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Attribute name added without a value to every rendered element, so that selectors in the
        /// component's scoped styles can match it; it must stay identical to the attribute those
        /// styles select on.
        /// </summary>
        private const string CssScope = "b-s9d4e36hxj";

        /// <summary>
        /// Last Value that was unpacked into the editing fields; OnParametersSet compares against
        /// it so that parent re-renders with the same Value don't overwrite edits the user has made
        /// but not yet accepted.
        /// </summary>
        private DateTime? _value { get; set; }
        #region Parameters
        /// <summary>
        /// Defaults to a new GUID per instance; it names the text input, the wrapper ("container-"
        /// + Id) and the dropdown (Id + "-dropdownMenu"), and is passed to the script's Init.
        /// </summary>
        [Parameter, EditorRequired]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Raised when the dropdown goes from hidden to shown, not on clicks while it is already
        /// open.
        /// </summary>
        [Parameter]
        public EventCallback Opened { get; set; }

        [Parameter, EditorRequired]
        public string Text { get; set; } = string.Empty;

        [Parameter, EditorRequired]
        public string DateText { get; set; } = string.Empty;

        [Parameter]
        public string Placeholder { get; set; } = string.Empty;

        /// <summary>
        /// Bindable together with ValueChanged; a null Value leaves the current year, month, day
        /// and time fields as they are.
        /// </summary>
        [Parameter]
        public DateTime? Value { get; set; }

        [Parameter]
        public EventCallback<DateTime?> ValueChanged { get; set; }

        [Parameter, EditorRequired]
        public string MonthText { get; set; } = string.Empty;

        [Parameter, EditorRequired]
        public string YearText { get; set; } = string.Empty;

        [Parameter, EditorRequired]
        public string TimeText { get; set; } = string.Empty;

        /// <summary>
        /// When true, clicks don't open the picker and the text input is rendered disabled.
        /// </summary>
        [Parameter]
        public bool Readonly { get; set; } = false;

        [Parameter, EditorRequired]
        public string AcceptButtonText { get; set; } = string.Empty;

        [Parameter, EditorRequired]
        public string CancelButtonText { get; set; } = string.Empty;

        [Parameter, EditorRequired]
        public string HoursText { get; set; } = string.Empty;

        [Parameter, EditorRequired]
        public string MinutesText { get; set; } = string.Empty;

        [Parameter, EditorRequired]
        public string SecondsText { get; set; } = string.Empty;

        /// <summary>
        /// Chooses hour entry of 0–23, or 1–12 with an AM/PM toggle; twelve-hour input is converted
        /// to a 24-hour hour only when Accept is pressed.
        /// </summary>
        [Parameter]
        public TimeFormat Format { get; set; } = TimeFormat.TwentyFour;
        #endregion
        #region Injected
        [Inject]
        private IJSRuntime JS { get; set; } = default!;

        [Inject]
        private IOptions<InputDateOptions> Options { get; set; } = default!;
        #endregion
        #region variables
        /// <summary>
        /// Keys are zero-based month indexes 0–11, so calendar month m matches key m - 1; names
        /// come from the current culture.
        /// </summary>
        private HashSet<KeyValuePair<int, string>> _monthNames = new();
        private KeyValuePair<int, string> _month;
        /// <summary>
        /// Assigning through this property instead of _month regenerates the day grid; the month
        /// select writes here.
        /// </summary>
        private KeyValuePair<int, string> Month
        {
            get => _month;
            set
            {
                _month = value;
                GenerateDays();
            }
        }
        /// <summary>
        /// Reads the static _years at construction, so it is 0 until some instance has run
        /// OnInitialized, which then reassigns Year.
        /// </summary>
        private int _year = _years.FirstOrDefault();
        private int Year
        {
            get => _year;
            set
            {
                _year = value;
                GenerateDays();
            }
        }
        /// <summary>
        /// Grid cells in display order: leading days of the previous month flagged false, then
        /// every day of the shown month flagged true; no days of the next month are added.
        /// </summary>
        private readonly IList<(int day, bool isCurrentMonth)> _days = new List<(int day, bool isCurrentMonth)>();
        /// <summary>
        /// Stays 0 until a day is clicked or Value supplies one.
        /// </summary>
        private int _selectedDay;
        /// <summary>
        /// Bounds handed to the hour input: 0–23 in twenty-four-hour mode, 1–12 in twelve-hour
        /// mode.
        /// </summary>
        private int _maxHours => TimeFormat.TwentyFour.Equals(Format) ? 23 : 12;
        private int _minHours => TimeFormat.TwentyFour.Equals(Format) ? 0 : 1;
        /// <summary>
        /// Holds the displayed hour, which is in twelve-hour form when Format is Twelve until
        /// SelectDateTime converts it.
        /// </summary>
        private int _hour;
        private int _minute;
        private int _second;
        private PeriodOfDay _periodOfDay;
        /// <summary>
        /// CSS class toggled between d-none and d-block to hide or show the dropdown;
        /// OpenDatePicker also reads it to tell whether the picker is already open.
        /// </summary>
        private string _visibility = "d-none";
        /// <summary>
        /// Created in the first OnAfterRenderAsync and released in DisposeAsync; both stay null if
        /// the component is disposed before that first render finishes.
        /// </summary>
        private IJSObjectReference? _module;
        private DotNetObjectReference<InputDate>? _reference;
        #endregion
        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // Nullable Equals treats two nulls as equal, so a null Value that stays null also
            // returns here.
            if (_value.Equals(Value)) return;

            _value = Value;
            if (Value.HasValue)
            {
                Year = Value.Value.Year;
                // Depends on _monthNames having been filled by OnInitialized, which Blazor runs
                // before the first OnParametersSet; because Year is set first, the grid is
                // generated once per setter.
                Month = _monthNames.First(x => Value.Value.Month.Equals(x.Key + 1));
                _selectedDay = Value.Value.Day;
                _hour = Value.Value.Hour;
                // Conversion examples: hour 0 becomes 12 AM, 12 becomes 12 PM, 15 becomes 3 PM.
                if (Format.Equals(TimeFormat.Twelve))
                {
                    _periodOfDay = _hour < 12 ? PeriodOfDay.AM : PeriodOfDay.PM;
                    _hour %= 12;
                    _hour = _hour == 0 ? 12 : _hour;
                }
                _minute = Value.Value.Minute;
                _second = Value.Value.Second;
            }
        }

        protected override void OnInitialized()
        {
            // Only indexes 0 to 11 of MonthNames are taken, since that array can carry a
            // thirteenth entry for calendars with thirteen months.
            var monthsEnumerable = Enumerable.Range(0, 12)
                .Select(x => new KeyValuePair<int, string>(x, DateTimeFormatInfo.CurrentInfo.MonthNames.ElementAt(x)));

            HashSet<KeyValuePair<int, string>> monthNames = new();
            foreach (var item in monthsEnumerable) monthNames.Add(item);
            _monthNames = monthNames;

            // Example: PreviousYearsCount 2 and NextYearsCount 3 give Range(current year - 2, 6),
            // six years from two before the current year to three after it.
            var yearRange = Options.Value.PreviousYearsCount + Options.Value.NextYearsCount;
            HashSet<int> years = new();
            foreach (var item in Enumerable.Range(DateTime.Now.Year - Options.Value.PreviousYearsCount, yearRange + 1))
                years.Add(item);
            // _years is static, so every instance shares one list and each initialization replaces
            // it with its own range.
            _years = years;
            // Starts on the earliest listed year; through the setter this also builds the first
            // grid, for January, since _month still has key 0.
            Year = _years.FirstOrDefault();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender) return;

            // JS interop is only usable after the component has rendered, so the module is
            // imported here, once; later renders return at the check above.
            _module = await JS.InvokeAsync<IJSObjectReference>("import", "./_content/SelreDor.UI.Components/Inputs/InputDate.razor.js");
            // Lets the script call the JSInvokable HideDatePicker on this instance.
            _reference = DotNetObjectReference.Create(this);

            await _module.InvokeVoidAsync("Init", Id, _reference);

            await InvokeAsync(StateHasChanged);
        }

        private void GenerateDays()
        {
            _days.Clear();
            // _month.Key is zero-based, hence the + 1.
            var datetime = new DateTime(_year, _month.Key + 1, 1);
            // DayOfWeek counts from Sunday as 0, the same order as AbbreviatedDayNames in the
            // header, so this is the number of leading cells to fill.
            var firstDow = (int)datetime.DayOfWeek;
            var now = datetime;
            var previousMonth = now.Month == 1 ? 12 : now.Month - 1;
            // For January the previous month is December of the year before.
            var previousMonthDays = DateTime.DaysInMonth(now.Month == 1 ? now.Year - 1 : now.Year, previousMonth);

            // Example: a month whose 1st is a Wednesday (3), following a 31-day month, gets 29, 30
            // and 31 as leading muted cells; a Sunday start adds none.
            for (var day = previousMonthDays - firstDow + 1; day <= previousMonthDays; day++)
                _days.Add((day, isCurrentMonth: false));

            var currentMonthDays = DateTime.DaysInMonth(datetime.Year, datetime.Month);
            for (int day = 1; day <= currentMonthDays; day++)
                _days.Add((day, isCurrentMonth: true));

            // Queued through InvokeAsync because the setters that call this run from lifecycle
            // methods as well as from select callbacks.
            InvokeAsync(StateHasChanged);
        }

        private void SelectDay((int day, bool isCurrentMonth) day)
        {
            // Leading cells of the previous month carry a click handler too, but clicking them
            // changes nothing.
            if (!day.isCurrentMonth) return;

            _selectedDay = day.day;
            InvokeAsync(StateHasChanged);
        }

        private void SelectDateTime()
        {
            HideDatePicker();
            if (TimeFormat.Twelve.Equals(Format))
            {
                // Builds text of the form hour:minute followed by AM or PM and parses it with the
                // current culture to get a 24-hour hour, e.g. 12 AM gives 0 and 3 PM gives 15;
                // _hour keeps that 24-hour value afterwards.
                var tStr = TimeOnly.Parse($"{_hour}:{_minute} {_periodOfDay}");
                _hour = tStr.Hour;
            }
            // The day is kept within the chosen month, e.g. 31 becomes 30 after switching to
            // April, and 0 becomes 1 when no day has been picked.
            _selectedDay = Math.Clamp(_selectedDay, 1, DateTime.DaysInMonth(_year, _month.Key + 1));
            // Assigns the parameter property directly and leaves _value unchanged, so if the
            // parent passes the new value back, OnParametersSet sees a difference and unpacks it
            // again, restoring twelve-hour display fields.
            Value = new DateTime(_year, _month.Key + 1, _selectedDay, _hour, _minute, _second);
            ValueChanged.InvokeAsync(Value);
        }

        /// <summary>
        /// Toggles between AM and PM; both the up and the down button call this, since there are
        /// only two states.
        /// </summary>
        private void ChangePeriodOfDay()
        {
            if (_periodOfDay.Equals(PeriodOfDay.PM))
            {
                _periodOfDay = PeriodOfDay.AM;
                return;
            }

            _periodOfDay = PeriodOfDay.PM;
        }

        /// <summary>
        /// Called from script through the .NET reference and also used as the Cancel handler;
        /// cancelling only hides the dropdown and keeps the edited fields. The returned true goes
        /// back to the caller.
        /// </summary>
        [JSInvokable("HideDatePicker")]
        public Task<bool> HideDatePicker()
        {
            _visibility = "d-none";
            InvokeAsync(StateHasChanged);
            return Task.FromResult(true);
        }

        private void OpenDatePicker()
        {
            // Returning while already open makes Opened fire once per opening.
            if (Readonly || _visibility.Equals("d-block")) return;
            Opened.InvokeAsync();
            _visibility = "d-block";
        }

        public async ValueTask DisposeAsync()
        {
            await DisposeAsync(true);
            GC.SuppressFinalize(this);
        }

        protected virtual async Task DisposeAsync(bool disposing)
        {
            // Only the disposing path releases the JS reference and module.
            if (!disposing) return;

            // JSDisconnectedException is ignored because the browser connection can already be
            // gone during teardown, leaving the module unreachable.
            try
            {
                _reference?.Dispose();

                if (_module is not null)
                    await _module.DisposeAsync();
            }
            catch (JSDisconnectedException) { }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals so the renderer can match elements across
            // renders; loop bodies reuse the same numbers on every iteration.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, CssScope);

            builder.OpenElement(2, "div");
            // Clicks on this wrapper, not on the input itself, open the picker.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDatePicker));
            builder.AddAttribute(4, "id", "container-" + Id);
            builder.AddAttribute(5, CssScope);
            builder.OpenComponent<InputText>(6);
            builder.AddComponentParameter(7, "Id", Id);
            builder.AddComponentParameter(8, "Text", Text);
            builder.AddComponentParameter(9, "Type", InputText.InputType.Text);
            // The text box always shows Placeholder as its value and is always read-only; the
            // Readonly parameter only decides whether it is disabled.
            builder.AddComponentParameter(10, "Value", Placeholder);
            builder.AddComponentParameter(11, "Readonly", true);
            builder.AddComponentParameter(12, "Icon", Icon.CALENDAR);
            builder.AddComponentParameter(13, "Disabled", Readonly);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(15, "div");
            // Appends d-none or d-block, which is how HideDatePicker and OpenDatePicker show and
            // hide the dropdown.
            builder.AddAttribute(16, "class", "custom-dropdown " + _visibility);
            builder.AddAttribute(17, "id", Id + "-dropdownMenu");
            builder.AddAttribute(18, CssScope);

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "container d-flex flex-column gap-4 py-3");
            builder.AddAttribute(21, CssScope);

            // Date header with month and year selection
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "row gap-3");
            builder.AddAttribute(24, CssScope);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-12 fw-bold");
            builder.AddAttribute(27, CssScope);
            builder.AddContent(28, DateText);
            builder.CloseElement();
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "col d-flex justify-content-between gap-2");
            builder.AddAttribute(32, CssScope);

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "flex-grow-1");
            builder.AddAttribute(35, CssScope);
            builder.OpenComponent<InputSelect<KeyValuePair<int, string>>>(36);
            builder.AddComponentParameter(37, "Id", "months-select");
            builder.AddComponentParameter(38, "Options", _monthNames);
            builder.AddComponentParameter(39, "Text", MonthText);
            builder.AddComponentParameter(40, "OptionTextSelector", new Func<KeyValuePair<int, string>, string>(x => x.Value));
            // Option values are the zero-based keys as strings; a selection writes through Month,
            // which regenerates the grid.
            builder.AddComponentParameter(41, "OptionValueSelector", new Func<KeyValuePair<int, string>, string>(x => x.Key.ToString()));
            builder.AddComponentParameter(42, "Value", Month);
            builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<KeyValuePair<int, string>>(this, value => Month = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "flex-grow-1");
            builder.AddAttribute(47, CssScope);
            builder.OpenComponent<InputSelect<int>>(48);
            builder.AddComponentParameter(49, "Id", "year-select");
            builder.AddComponentParameter(50, "Options", _years);
            builder.AddComponentParameter(51, "Text", YearText);
            builder.AddComponentParameter(52, "OptionTextSelector", new Func<int, string>(x => x.ToString()));
            builder.AddComponentParameter(53, "OptionValueSelector", new Func<int, string>(x => x.ToString()));
            builder.AddComponentParameter(54, "Value", Year);
            // A selection writes through Year, which regenerates the grid for the same month in
            // the new year.
            builder.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Year = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // Calendar grid
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "row text-center");
            builder.AddAttribute(59, CssScope);
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "d-grid calendar-container");
            builder.AddAttribute(62, CssScope);
            // Header row of the culture's abbreviated day names, Sunday first, matching the
            // leading-cell count from GenerateDays.
            foreach (var dayName in CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames)
            {
                builder.OpenElement(63, "b");
                builder.AddAttribute(64, CssScope);
                builder.AddContent(65, dayName);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "d-grid calendar-container mt-1");
            builder.AddAttribute(69, CssScope);
            foreach (var day in _days)
            {
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "d-flex justify-content-center");
                builder.AddAttribute(72, CssScope);
                builder.OpenElement(73, "div");
                // The highlight applies only to a current-month cell, so a leading muted cell with
                // the same number stays unhighlighted.
                builder.AddAttribute(74, "class",
                    "my-1 d-flex rounded-circle justify-content-center align-items-center "
                    + (_selectedDay.Equals(day.day) && day.isCurrentMonth ? "selected-day" : "") + " "
                    + (!day.isCurrentMonth ? "text-muted" : ""));
                builder.AddAttribute(75, "role", day.isCurrentMonth ? "button" : "none");
                builder.AddAttribute(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDay(day)));
                builder.AddAttribute(77, "style", "width: 30px; height:30px ");
                builder.AddAttribute(78, CssScope);
                builder.AddContent(79, day.day);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Time selection
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "row gap-3");
            builder.AddAttribute(83, CssScope);
            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "col fw-bold");
            builder.AddAttribute(86, CssScope);
            builder.AddContent(87, TimeText);
            builder.CloseElement();
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "d-flex gap-5 justify-content-center");
            builder.AddAttribute(91, CssScope);

            // The AM/PM box exists only in twelve-hour mode; the gap class below narrows to fit
            // it.
            if (TimeFormat.Twelve.Equals(Format))
            {
                builder.OpenElement(92, "div");
                builder.AddAttribute(93, "class", "time-box d-flex justify-content-between flex-column align-items-center gap-3 p-3 h-100");
                builder.AddAttribute(94, CssScope);
                builder.OpenComponent<ButtonIcon>(95);
                builder.AddComponentParameter(96, "Icon", (string)Icon.UP);
                builder.AddComponentParameter(97, "OnClicked", EventCallback.Factory.Create(this, ChangePeriodOfDay));
                builder.CloseComponent();
                builder.OpenElement(99, "div");
                builder.AddAttribute(100, CssScope);
                builder.AddContent(101, _periodOfDay);
                builder.CloseElement();
                builder.OpenComponent<ButtonIcon>(103);
                builder.AddComponentParameter(104, "Icon", (string)Icon.DOWN);
                builder.AddComponentParameter(105, "OnClicked", EventCallback.Factory.Create(this, ChangePeriodOfDay));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(106, "div");
            builder.AddAttribute(107, "class", "d-flex justify-content-center align-items-center "
                + (TimeFormat.Twelve.Equals(Format) ? "gap-2" : "gap-3"));
            builder.AddAttribute(108, CssScope);

            builder.OpenComponent<InputNumber>(109);
            builder.AddComponentParameter(110, "MaxNumber", (int?)_maxHours);
            builder.AddComponentParameter(111, "MinNumber", (int?)_minHours);
            builder.AddComponentParameter(112, "Text", HoursText);
            builder.AddComponentParameter(113, "Value", _hour);
            // Input changes only update the fields here; nothing reaches the parent until Accept.
            builder.AddComponentParameter(114, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _hour = value));
            builder.CloseComponent();

            builder.AddMarkupContent(116, $"<div class=\"time-dots\" {CssScope}>:</div>");

            builder.OpenComponent<InputNumber>(117);
            builder.AddComponentParameter(118, "MaxNumber", (int?)59);
            builder.AddComponentParameter(119, "MinNumber", (int?)0);
            builder.AddComponentParameter(120, "Text", MinutesText);
            builder.AddComponentParameter(121, "Value", _minute);
            builder.AddComponentParameter(122, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _minute = value));
            builder.CloseComponent();

            builder.AddMarkupContent(124, $"<div class=\"time-dots\" {CssScope}>:</div>");

            builder.OpenComponent<InputNumber>(125);
            builder.AddComponentParameter(126, "MaxNumber", (int?)59);
            builder.AddComponentParameter(127, "MinNumber", (int?)0);
            builder.AddComponentParameter(128, "Text", SecondsText);
            builder.AddComponentParameter(129, "Value", _second);
            builder.AddComponentParameter(130, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _second = value));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Action buttons
            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "class", "row");
            builder.AddAttribute(134, CssScope);
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "col");
            builder.AddAttribute(137, CssScope);
            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "class", "d-flex gap-2");
            builder.AddAttribute(140, CssScope);
            builder.OpenComponent<Button>(141);
            builder.AddComponentParameter(142, "Text", CancelButtonText);
            builder.AddComponentParameter(143, "Type", Button.ButtonType.Secondary);
            // Cancel closes the dropdown without reporting a value.
            builder.AddComponentParameter(144, "OnClicked", EventCallback.Factory.Create(this, HideDatePicker));
            builder.CloseComponent();
            builder.OpenComponent<Button>(146);
            builder.AddComponentParameter(147, "Text", AcceptButtonText);
            builder.AddComponentParameter(148, "Class", "w-100");
            // Accept builds the DateTime from the current fields and raises ValueChanged.
            builder.AddComponentParameter(149, "OnClicked", EventCallback.Factory.Create(this, SelectDateTime));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Year options for the year select, filled by OnInitialized.
        /// </summary>
        private static HashSet<int> _years = new();
        private enum PeriodOfDay
        {
            AM,
            PM
        }

        /// <summary>
        /// Public so callers can set the Format parameter; Twelve adds the AM/PM toggle and limits
        /// hours to 1–12.
        /// </summary>
        public enum TimeFormat
        {
            TwentyFour,
            Twelve
        }
    }
}
