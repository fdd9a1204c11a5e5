// Stand-in for the picker cells of AiForms.SettingsView (TextPickerCell, NumberPickerCell, DatePickerCell, TimePickerCell): rows that
// hold the picked value, bound both ways, and show it as their value text. A tap shows the picker's dialog: the items as an action
// sheet (its Cancel keeps the item), or a prompt for the number, date or time (a text that does not read as one keeps the value).
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace AiForms.Renderers
{
    public class TextPickerCell : LabelCell
    {
        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(IList), typeof(TextPickerCell), null);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(TextPickerCell), null, BindingMode.TwoWay);

        public IList Items
        {
            get => (IList)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        protected override string DisplayValue => SelectedItem?.ToString();

        protected override async void OnTapped()
        {
            base.OnTapped();
            var items = Items?.Cast<object>().ToList();
            if (items == null || ParentPage == null) return;
            var chosen = await ParentPage.DisplayActionSheet(Title, "Cancel", null, items.Select(i => i?.ToString()).ToArray());
            var index = items.FindIndex(i => i?.ToString() == chosen);
            if (index >= 0) SelectedItem = items[index];
        }
    }

    public class NumberPickerCell : LabelCell
    {
        public static readonly BindableProperty MinProperty =
            BindableProperty.Create(nameof(Min), typeof(int), typeof(NumberPickerCell), 0);

        public static readonly BindableProperty MaxProperty =
            BindableProperty.Create(nameof(Max), typeof(int), typeof(NumberPickerCell), 9999);

        public static readonly BindableProperty NumberProperty =
            BindableProperty.Create(nameof(Number), typeof(int), typeof(NumberPickerCell), 0, BindingMode.TwoWay);

        public int Min
        {
            get => (int)GetValue(MinProperty);
            set => SetValue(MinProperty, value);
        }

        public int Max
        {
            get => (int)GetValue(MaxProperty);
            set => SetValue(MaxProperty, value);
        }

        public int Number
        {
            get => (int)GetValue(NumberProperty);
            set => SetValue(NumberProperty, value);
        }

        protected override string DisplayValue => Number.ToString();

        protected override async void OnTapped()
        {
            base.OnTapped();
            if (int.TryParse(await Prompt(Number.ToString()), out var number) && number >= Min && number <= Max) Number = number;
        }
    }

    public class DatePickerCell : LabelCell
    {
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(DatePickerCell), default(DateTime), BindingMode.TwoWay,
                defaultValueCreator: b => DateTime.Today);

        public static readonly BindableProperty MinimumDateProperty =
            BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(DatePickerCell), new DateTime(1900, 1, 1));

        public static readonly BindableProperty MaximumDateProperty =
            BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(DatePickerCell), new DateTime(2100, 12, 31));

        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(string), typeof(DatePickerCell), "d");

        public DateTime Date
        {
            get => (DateTime)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        public DateTime MinimumDate
        {
            get => (DateTime)GetValue(MinimumDateProperty);
            set => SetValue(MinimumDateProperty, value);
        }

        public DateTime MaximumDate
        {
            get => (DateTime)GetValue(MaximumDateProperty);
            set => SetValue(MaximumDateProperty, value);
        }

        public string Format
        {
            get => (string)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        protected override string DisplayValue => Date.ToString(Format);

        protected override async void OnTapped()
        {
            base.OnTapped();
            if (DateTime.TryParse(await Prompt(Date.ToString(Format)), out var date) && date >= MinimumDate && date <= MaximumDate) Date = date.Date;
        }
    }

    public class TimePickerCell : LabelCell
    {
        public static readonly BindableProperty TimeProperty =
            BindableProperty.Create(nameof(Time), typeof(TimeSpan), typeof(TimePickerCell), TimeSpan.Zero, BindingMode.TwoWay);

        public static readonly BindableProperty FormatProperty =
            BindableProperty.Create(nameof(Format), typeof(string), typeof(TimePickerCell), "t");

        public TimeSpan Time
        {
            get => (TimeSpan)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        public string Format
        {
            get => (string)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        protected override string DisplayValue => DateTime.Today.Add(Time).ToString(Format);

        protected override async void OnTapped()
        {
            base.OnTapped();
            if (TimeSpan.TryParse(await Prompt(Time.ToString(@"hh\:mm")), out var time)) Time = time;
        }
    }
}
