/*
 * Implements a WPF date entry control made of three editable combo boxes, whose order of day,
 * month and year follows the current culture's short date pattern. SetupDateSelector fills each
 * box with day, month or year items and records which positions hold the month and the year, and
 * OnApplyTemplate wires up the three template parts. Key, text-input and text-changed handlers
 * filter what is typed and move focus between boxes. On focus loss or drop-down close,
 * UpdateDateValue joins the three texts into a dash-separated string in DateValue. Any change to
 * DateValue runs UpdateComboBoxes, which splits a parseable date back into the boxes and sets
 * IsDateIncomplete.
 */
using FenraNo.Manager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace FenraNo.CustomControls
{
    /// <summary>
    /// The three template parts are the editable boxes; whether each one holds the day, month or
    /// year depends only on the culture's short date pattern, not on its name.
    /// </summary>
    [TemplatePart(Name = TemplatePartComboBox1, Type = typeof(SiCComboBox))]
    [TemplatePart(Name = TemplatePartComboBox2, Type = typeof(SiCComboBox))]
    [TemplatePart(Name = TemplatePartComboBox3, Type = typeof(SiCComboBox))]
    public class SiCDateSelector : Control
    {
        /// <summary>
        /// Keys that act as field separators: DateBox_KeyDown marks any of them handled and moves
        /// focus to the next box, so typing 05 followed by a period jumps out of the first box.
        /// </summary>
        private static List<Key> _dateSeparators;

        /// <summary>
        /// English three-letter month abbreviations, with index 0 for January; each is the suffix
        /// of a translation key and, upper-cased, the second argument to that translation call.
        /// </summary>
        private static List<string> _shortDate_Keys;

        /// <summary>
        /// Template parts fetched in OnApplyTemplate; they are null until a template is applied or
        /// if the template lacks the named part, so every use checks for null.
        /// </summary>
        private SiCComboBox _dateBox1;

        private SiCComboBox _dateBox2;

        private SiCComboBox _dateBox3;

        /// <summary>
        /// One-based position (1 to 3) of the month box in the short date pattern, set by
        /// SetupDateSelector; GetNewDateValue, the watermarks, the zero padding and the month-name
        /// conversion all read it.
        /// </summary>
        private int _monthBoxIndex;

        /// <summary>
        /// One-based position of the year box, set together with _monthBoxIndex.
        /// </summary>
        private int _yearBoxIndex;


        /// <summary>
        /// Holds the composed date string; it binds two-way by default and has a change callback
        /// that pushes a parseable value back into the three box texts.
        /// </summary>
        public static readonly DependencyProperty DateValueProperty;

        /// <summary>
        /// Texts of the three boxes in template order; which date part each holds depends on the
        /// short date pattern.
        /// </summary>
        public static readonly DependencyProperty ComboBox1_TextProperty;

        public static readonly DependencyProperty ComboBox2_TextProperty;

        public static readonly DependencyProperty ComboBox3_TextProperty;

        /// <summary>
        /// Item lists shown by the boxes, set by SetupDateSelector to day, month or year items.
        /// </summary>
        public static readonly DependencyProperty ComboBox1_ItemsProperty;

        public static readonly DependencyProperty ComboBox2_ItemsProperty;

        public static readonly DependencyProperty ComboBox3_ItemsProperty;

        /// <summary>
        /// Character limits per box: 2 for day, 4 for year, and 2 or 3 for month depending on
        /// MonthLettersEnabled.
        /// </summary>
        public static readonly DependencyProperty ComboBox1_LengthProperty;
        
        public static readonly DependencyProperty ComboBox2_LengthProperty;

        public static readonly DependencyProperty ComboBox3_LengthProperty;

        /// <summary>
        /// True while any of the three box texts is null or empty; the default is true because all
        /// boxes start empty.
        /// </summary>
        public static readonly DependencyProperty IsDateIncompleteProperty;

        /// <summary>
        /// Switches the month box between the numbers 01 to 12 and translated abbreviations; a
        /// change rebuilds all item lists.
        /// </summary>
        public static readonly DependencyProperty MonthLettersEnabledProperty;


        /// <summary>
        /// Reading gives the composed string, e.g. 2024-03-05 for boxes 05, 03, 2024 under a
        /// dd.MM.yyyy pattern; setting a date that DateTime.TryParse accepts fills the boxes.
        /// </summary>
        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Der Datumswert. Wird automatisch mit den Werten der ComboBoxen aktualisiert.")]
        public string DateValue
        {
            get
            {
                return (string)GetValue(DateValueProperty);
            }
            set
            {
                SetValue(DateValueProperty, value);
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Text für die erste SiCComboBox")]
        public string ComboBox1_Text
        {
            get
            {
                return (string)GetValue(ComboBox1_TextProperty);
            }
            set
            {
                SetValue(ComboBox1_TextProperty, value);
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Text für die zweite SiCComboBox")]
        public string ComboBox2_Text
        {
            get
            {
                return (string)GetValue(ComboBox2_TextProperty);
            }
            set
            {
                SetValue(ComboBox2_TextProperty, value);
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Text für die dritte SiCComboBox")]
        public string ComboBox3_Text
        {
            get
            {
                return (string)GetValue(ComboBox3_TextProperty);
            }
            set
            {
                SetValue(ComboBox3_TextProperty, value);
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Collection für die erste SiCComboBox")]
        public System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem> ComboBox1_Items
        {
            get
            {
                return (System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>)GetValue(ComboBox1_ItemsProperty);
            }
            set
            {
                SetValue(ComboBox1_ItemsProperty, value);
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Collection für die zweite SiCComboBox")]
        public System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem> ComboBox2_Items
        {
            get
            {
                return (System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>)GetValue(ComboBox2_ItemsProperty);
            }
            set
            {
                SetValue(ComboBox2_ItemsProperty, value);
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Collection für die dritte SiCComboBox")]
        public System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem> ComboBox3_Items
        {
            get
            {
                return (System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>)GetValue(ComboBox3_ItemsProperty);
            }
            set
            {
                SetValue(ComboBox3_ItemsProperty, value);
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Maximale Länge der ersten ComboBox")]
        public int ComboBox1_Length
        {
            get
            {
                return (int)GetValue(ComboBox1_LengthProperty);
            }
            set
            {
                SetValue(ComboBox1_LengthProperty, value);
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Maximale Länge der ersten ComboBox")]
        public int ComboBox2_Length
        {
            get
            {
                return (int)GetValue(ComboBox2_LengthProperty);
            }
            set
            {
                SetValue(ComboBox2_LengthProperty, value);
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Maximale Länge der ersten ComboBox")]
        public int ComboBox3_Length
        {
            get
            {
                return (int)GetValue(ComboBox3_LengthProperty);
            }
            set
            {
                SetValue(ComboBox3_LengthProperty, value);
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Gibt an, ob die Datumsangabe unvollständig ist")]
        public bool IsDateIncomplete
        {
            get
            {
                return (bool)GetValue(IsDateIncompleteProperty);
            }
            set
            {
                SetValue(IsDateIncompleteProperty, value);
            }
        }

        [Browsable(true)]
        [Category("Evvovik")]
        [Description("Schaltet die Anzeige der Monate auf Monatskürzel wenn aktiviert")]
        public bool MonthLettersEnabled
        {
            get
            {
                return (bool)GetValue(MonthLettersEnabledProperty);
            }
            set
            {
                SetValue(MonthLettersEnabledProperty, value);
            }
        }


        /// <summary>
        /// Builds the shared key and month tables and registers all dependency properties once for
        /// the type; the style key override makes WPF look up the default template under this type.
        /// </summary>
        static SiCDateSelector()
        {
            _dateSeparators = new List<Key>
            {
                Key.Divide,
                Key.OemPeriod,
                Key.OemMinus,
                Key.Divide,
                Key.Subtract,
                Key.Decimal,
                Key.OemComma,
                Key.Space,
                Key.Return
            };

            _shortDate_Keys = new List<string>
            {
                "Jan",
                "Feb",
                "Mar",
                "Apr",
                "May",
                "Jun",
                "Jul",
                "Aug",
                "Sep",
                "Oct",
                "Nov",
                "Dec"
            };

            // Every change of DateValue, whether from a binding or from UpdateDateValue, runs
            // UpdateComboBoxes; WPF skips this callback when the new value equals the old one.
            DateValueProperty = 
                DependencyProperty.Register("DateValue", typeof(string), typeof(SiCDateSelector), 
                    new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) => 
                    {
                        ((SiCDateSelector)o).UpdateComboBoxes();
                    }));

            ComboBox1_TextProperty = 
                DependencyProperty.Register("ComboBox1_Text", typeof(string), typeof(SiCDateSelector), 
                    new FrameworkPropertyMetadata(string.Empty));

            ComboBox2_TextProperty = 
                DependencyProperty.Register("ComboBox2_Text", typeof(string), typeof(SiCDateSelector), 
                    new FrameworkPropertyMetadata(string.Empty));

            ComboBox3_TextProperty = 
                DependencyProperty.Register("ComboBox3_Text", typeof(string), typeof(SiCDateSelector), 
                    new FrameworkPropertyMetadata(string.Empty));


            ComboBox1_ItemsProperty = 
                DependencyProperty.Register("ComboBox1_Items", typeof(System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>), 
                    typeof(SiCDateSelector), new FrameworkPropertyMetadata(null));

            ComboBox2_ItemsProperty = 
                DependencyProperty.Register("ComboBox2_Items", typeof(System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>),
                    typeof(SiCDateSelector), new FrameworkPropertyMetadata(null));

            ComboBox3_ItemsProperty = 
                DependencyProperty.Register("ComboBox3_Items", typeof(System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>),
                    typeof(SiCDateSelector), new FrameworkPropertyMetadata(null));


            ComboBox1_LengthProperty = 
                DependencyProperty.Register("ComboBox1_Length", typeof(int), typeof(SiCDateSelector), 
                    new FrameworkPropertyMetadata(0));

            ComboBox2_LengthProperty = 
                DependencyProperty.Register("ComboBox2_Length", typeof(int), typeof(SiCDateSelector), 
                    new FrameworkPropertyMetadata(0));

            ComboBox3_LengthProperty = 
                DependencyProperty.Register("ComboBox3_Length", typeof(int), typeof(SiCDateSelector), 
                    new FrameworkPropertyMetadata(0));


            // Starts as true because all boxes are empty before any date is set.
            IsDateIncompleteProperty = 
                DependencyProperty.Register("IsDateIncomplete", typeof(bool), typeof(SiCDateSelector), 
                    new FrameworkPropertyMetadata(true));

            // The callback rebuilds the item lists when the month display mode changes.
            MonthLettersEnabledProperty = 
                DependencyProperty.Register("MonthLettersEnabled", typeof(bool), typeof(SiCDateSelector), 
                    new FrameworkPropertyMetadata(false, OnMonthLettersEnabledChanged));


            DefaultStyleKeyProperty.OverrideMetadata(typeof(SiCDateSelector), 
                new FrameworkPropertyMetadata(typeof(SiCDateSelector)));
        }

        public SiCDateSelector()
        {
            // Runs before any template is applied, so the box fields are still null here and only
            // the item lists, lengths and texts get set; OnApplyTemplate applies the watermarks
            // later.
            SetupDateSelector();

            // The culture subscription and the text-changed handlers are added on Loaded and
            // removed on Unloaded, so the static CultureChanged event refers to this control only
            // while it is loaded.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }


        /// <summary>
        /// Rebuilds item lists and lengths so the month box switches between numbers and
        /// abbreviations.
        /// </summary>
        private static void OnMonthLettersEnabledChanged(DependencyObject dObject, DependencyPropertyChangedEventArgs args)
        {
            (dObject as SiCDateSelector)?.SetupDateSelector();
        }

        /// <summary>
        /// Builds the day, month and year item lists and gives each to the box whose pattern part
        /// starts with d, M or y. For dd.MM.yyyy split on the period, the parts are dd, MM and
        /// yyyy, so box 1 gets days with length 2, box 2 gets months with _monthBoxIndex 2, and box
        /// 3 gets years with _yearBoxIndex 3. Called from the constructor, on MonthLettersEnabled
        /// changes and on culture changes.
        /// </summary>
        private void SetupDateSelector()
        {
            System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem> mDateItems = new System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>();
            System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem> mMonthItems = new System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>();
            System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem> mYearItems = new System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>();
            // Splits the short date pattern on the culture's separator characters; the loop below
            // reads exactly three parts and only the first character of each.
            string[] mDateFormatArray = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Split(CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            int mMaxLength = 2;
            // Month abbreviations can be three characters long, while month numbers are two.
            if (MonthLettersEnabled == true) { mMaxLength = 3; }
            
            // add 1-31 (day numbers)
            for (int i = 1; i <= 31; i++)
            {
                SiCComboBoxItem mDateItem = new SiCComboBoxItem();
                mDateItem.Content = i.ToString("00");
                mDateItems.Add(mDateItem);
            }

            // add (this Year - 115) -> this Year
            for (int i = DateTime.Today.Year; i >= DateTime.Today.Year - 115; i--)
            {
                SiCComboBoxItem mYearItem = new SiCComboBoxItem();
                mYearItem.Content = "" + i;
                mYearItems.Add(mYearItem);
            }

            // add month short names or 1-12 (month)
            if (MonthLettersEnabled == true)
            {
                for (int i = 1; i <= 12; i++)
                {
                    SiCComboBoxItem mMonthItem = new SiCComboBoxItem();
                    string month = _shortDate_Keys[i - 1].ToUpper();
                    // The translation key is IDS_ShortDate_ plus the English abbreviation, e.g.
                    // IDS_ShortDate_Mar with MAR as the second argument.
                    mMonthItem.Content = Manager.SiCLanguageManager.TranslateString("IDS_ShortDate_" + _shortDate_Keys[i - 1], month);
                    mMonthItems.Add(mMonthItem);
                }
            }
            else
            {
                for (int i = 1; i <= 12; i++)
                {
                    SiCComboBoxItem mMonthItem = new SiCComboBoxItem();
                    mMonthItem.Content = i.ToString("00");
                    mMonthItems.Add(mMonthItem);
                }
            }

            // Setters indexed 0 to 2 let the loop assign to the box chosen by pattern position
            // without a separate branch per box.
            Action<System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>>[] itemSetter = 
                new Action<System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>>[]
                {
                    val => ComboBox1_Items = val,
                    val => ComboBox2_Items = val,
                    val => ComboBox3_Items = val
                };
            Action<int>[] lengthSetter = new Action<int>[]
                {
                    val => ComboBox1_Length = val,
                    val => ComboBox2_Length = val,
                    val => ComboBox3_Length = val
                };

            for (int i = 1; i <= 3; i++)
            {
                // Only the first character matters, so d and dd, M and MM, and yy and yyyy all map
                // the same way; a part starting with any other character leaves that box
                // unassigned.
                switch (mDateFormatArray[i - 1].ElementAt(0))
                {
                    case 'M':
                        itemSetter[i - 1](mMonthItems);
                        lengthSetter[i - 1](mMaxLength);
                        _monthBoxIndex = i;
                        break;
                    case 'd':
                        itemSetter[i - 1](mDateItems);
                        lengthSetter[i - 1](2);
                        break;
                    case 'y':
                        itemSetter[i - 1](mYearItems);
                        lengthSetter[i - 1](4);
                        _yearBoxIndex = i;
                        break;
                }
            }

            // Both calls use the indexes just set: the watermarks label each box, and the box
            // texts are rebuilt from DateValue with the new item lists, so the month text becomes
            // an abbreviation once letters are enabled.
            UpdateWaterMark();
            UpdateComboBoxes();
        }

        /// <summary>
        /// Builds DateValue from the three box texts. When all three are empty it stores an empty
        /// string; otherwise it turns a month name back into a number when letters are enabled and
        /// passes the texts to GetNewDateValue. Called on focus loss and drop-down close.
        /// </summary>
        private void UpdateDateValue()
        {
            string mNewDateValue = null;

            if (!SiCStringExtensions.IsNullOrEmpty(ComboBox1_Text) || !SiCStringExtensions.IsNullOrEmpty(ComboBox2_Text) || !SiCStringExtensions.IsNullOrEmpty(ComboBox3_Text))
            {
                // need to convert the name of the month into a number so we can update the datevalue
                if (MonthLettersEnabled == true)
                {
                    string[] mDateText = new string[3];

                    Func<string>[] textGetters = new Func<string>[]
                    {
                        () => ComboBox1_Text,
                        () => ComboBox2_Text,
                        () => ComboBox3_Text
                    };
                    Func<System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>>[] itemGetters = new Func<System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>>[]
                    {
                        () => ComboBox1_Items,
                        () => ComboBox2_Items,
                        () => ComboBox3_Items
                    };

                    for (int i = 1; i <= 3; i++)
                    {
                        string textBoxValue = textGetters[i - 1]().ToString();

                        if (_monthBoxIndex == i)
                        {
                            if (!string.IsNullOrEmpty(textBoxValue))
                            {
                                System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem> mItems = itemGetters[i - 1]();

                                // Finds the first item whose text starts with the typed text,
                                // ignoring case, so a partial entry such as MA resolves to the
                                // first matching month in list order; IndexOf of a null result is
                                // -1.
                                int mMonthNumber = mItems.IndexOf(mItems.FirstOrDefault(item =>
                                    item.Content.ToString().ToUpper().StartsWith(textBoxValue.ToUpper())
                                ));

                                // The zero-based index becomes the two-digit month number, e.g.
                                // index 2 gives 03; with no match the month part is 0, which
                                // DateTime.TryParse in UpdateComboBoxes rejects, so the boxes keep
                                // their typed text.
                                mDateText[i - 1] = mMonthNumber != -1 ? (mMonthNumber + 1).ToString("00") : 0.ToString();
                            }
                            else
                            {
                                // An empty month box is passed through unchanged, which leaves an
                                // empty part in the date string.
                                mDateText[i - 1] = textBoxValue;
                            }
                        }
                        else
                        {
                            mDateText[i - 1] = textBoxValue;
                        }
                    }

                    mNewDateValue = GetNewDateValue(mDateText[0], mDateText[1], mDateText[2]);
                }
                else
                {
                    mNewDateValue = GetNewDateValue(ComboBox1_Text, ComboBox2_Text, ComboBox3_Text);
                }
            }

            // Writing through SetValue triggers the DateValue change callback, which runs
            // UpdateComboBoxes only when the string differs from the previous one.
            SetValue(DateValueProperty, mNewDateValue != null ? mNewDateValue : string.Empty);

            // until the month is not typed in correctly (the month as a word) the date will not be checked
            // therefore a second check is needed
            if (MonthLettersEnabled == true && mNewDateValue == DateValue)
            {
                UpdateComboBoxes();
            }
        }
        
        /// <summary>
        /// Joins the three texts with dashes, ordered by the month and year positions from
        /// SetupDateSelector. For dd.MM.yyyy (month 2, year 3), texts 05, 03, 2024 take the last
        /// branch and give 2024-03-05; for M/d/yyyy (month 1, year 3), texts 3, 5, 2024 give
        /// 2024-3-5. Null texts join as empty strings.
        /// </summary>
        private string GetNewDateValue(string mDateText1, string mDateText2, string mDateText3)
        {
            string mNewDateValue = "";

            // complete a two-digit year
            if (_yearBoxIndex == 1)
            {
                if (mDateText1 != null && mDateText1.Length == 2) { mDateText1 = "20" + mDateText1; }
            }
            else if (_yearBoxIndex == 2)
            {
                if (mDateText2 != null && mDateText2.Length == 2) { mDateText2 = "20" + mDateText2; }
            }
            else if (_yearBoxIndex == 3)
            {
                if (mDateText3 != null && mDateText3.Length == 2) { mDateText3 = "20" + mDateText3; }
            }

            // When the year is not in the last box, the texts are joined as box 2, box 1, box 3
            // for a leading month and in box order otherwise; for yyyy-MM-dd that keeps year,
            // month, day.
            if (_monthBoxIndex == 1)
            {
                mNewDateValue = _yearBoxIndex != 3
                    ? (mDateText2 + "-" + mDateText1 + "-" + mDateText3)
                    : (mDateText3 + "-" + mDateText1 + "-" + mDateText2);
            }
            else
            {
                mNewDateValue = _yearBoxIndex != 3
                    ? (mDateText1 + "-" + mDateText2 + "-" + mDateText3)
                    : (mDateText3 + "-" + mDateText2 + "-" + mDateText1);
            }

            return mNewDateValue;
        }

        /// <summary>
        /// Pushes DateValue back into the box texts and recomputes IsDateIncomplete. A string that
        /// DateTime.TryParse accepts under the current culture is split by the short date pattern,
        /// e.g. 2024-03-05 under dd.MM.yyyy gives 05, 03, 2024. An empty value clears all boxes,
        /// and any other value, such as one with a month part of 0, leaves the typed texts as they
        /// are.
        /// </summary>
        private void UpdateComboBoxes()
        {
            // check for valid date value
            if (DateTime.TryParse(DateValue, out DateTime mDateValue))
            {
                string[] mDateText = new string[3];
                string[] mDateFormatArray = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Split(CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                Func<System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>>[] itemGetters = new Func<System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem>>[]
                {
                    () => ComboBox1_Items,
                    () => ComboBox2_Items,
                    () => ComboBox3_Items
                };

                for (int i = 0; i < 3; i++)
                {
                    // Each part is filled by pattern position, the same way SetupDateSelector
                    // assigned the item lists, so each text lands in the box that holds the
                    // matching items.
                    if (mDateFormatArray[i].StartsWith("d"))
                    {
                        mDateText[i] = mDateValue.Day.ToString("00");
                    }
                    else if (mDateFormatArray[i].StartsWith("M"))
                    {
                        if (MonthLettersEnabled == true)
                        {
                            System.Collections.ObjectModel.ObservableCollection<SiCComboBoxItem> mItems = itemGetters[i]();
                            // The month text is the item at Month - 1 in that box's list, which is
                            // the translated abbreviation built by SetupDateSelector.
                            mDateText[i] = mItems.ElementAt(mDateValue.Month - 1).Content.ToString();
                        }
                        else
                        {
                            mDateText[i] = mDateValue.Month.ToString("00");
                        }
                    }        
                    else if (mDateFormatArray[i].StartsWith("y"))
                    {
                        // The year is written in full even if the pattern uses yy, matching the
                        // four-digit year items.
                        mDateText[i] = mDateValue.Year.ToString();
                    }
                }

                ComboBox1_Text = mDateText[0];
                ComboBox2_Text = mDateText[1];
                ComboBox3_Text = mDateText[2];
            }
            else if (string.IsNullOrEmpty(DateValue))
            {
                ComboBox1_Text = string.Empty;
                ComboBox2_Text = string.Empty;
                ComboBox3_Text = string.Empty;
                
                // Each box's selection is reset to none along with its text.
                if (_dateBox1 != null) { _dateBox1.SelectedIndex = -1; }
                if (_dateBox2 != null) { _dateBox2.SelectedIndex = -1; }
                if (_dateBox3 != null) { _dateBox3.SelectedIndex = -1; }
            }

            // A box counts as incomplete only when its text is null or empty, so a full set of
            // texts that does not form a valid date still counts as complete.
            bool isIncomplete = SiCStringExtensions.IsNullOrEmpty(ComboBox1_Text) || SiCStringExtensions.IsNullOrEmpty(ComboBox2_Text) || SiCStringExtensions.IsNullOrEmpty(ComboBox3_Text);
            SetValue(IsDateIncompleteProperty, isIncomplete);
        }

        /// <summary>
        /// Labels each box by its position: the box at the month index gets the month text, the box
        /// at the year index gets the year text, and any other box gets the day text. Runs from
        /// SetupDateSelector and OnApplyTemplate; before a template exists all three boxes are null
        /// and nothing happens.
        /// </summary>
        private void UpdateWaterMark()
        {
            if (_dateBox1 != null)
            {
                _dateBox1.Watermark = _monthBoxIndex == 1
                    ? Manager.SiCLanguageManager.TranslateString("IDS_Date_Month", "")
                    : _yearBoxIndex == 1
                    ? Manager.SiCLanguageManager.TranslateString("IDS_Date_Year", "")
                    : Manager.SiCLanguageManager.TranslateString("IDS_Date_Day", "");
            }

            if (_dateBox2 != null)
            {
                _dateBox2.Watermark = _monthBoxIndex == 2
                    ? Manager.SiCLanguageManager.TranslateString("IDS_Date_Month", "")
                    : _yearBoxIndex == 2
                    ? Manager.SiCLanguageManager.TranslateString("IDS_Date_Year", "")
                    : Manager.SiCLanguageManager.TranslateString("IDS_Date_Day", "");
            }

            if (_dateBox3 != null)
            {
                _dateBox3.Watermark = _monthBoxIndex == 3
                    ? Manager.SiCLanguageManager.TranslateString("IDS_Date_Month", "")
                    : _yearBoxIndex == 3
                    ? Manager.SiCLanguageManager.TranslateString("IDS_Date_Year", "")
                    : Manager.SiCLanguageManager.TranslateString("IDS_Date_Day", "");
            }
        }

        /// <summary>
        /// Pads single-digit entries with a leading zero after removing every non-digit, so 5.
        /// becomes 05, and 7 in the year box becomes 07, which GetNewDateValue then turns into
        /// 2007. While letters are enabled the month box is skipped so its abbreviation stays
        /// untouched. Runs on focus loss before UpdateDateValue.
        /// </summary>
        private void ComboBoxes_AddPrecedingZero()
        {
            int x;
            int y;
            int z;
            // Matches any single non-digit character.
            string pattern = @"[^\d]";

            // non-digit characters are removed before parsing the values
            if (MonthLettersEnabled == false || _monthBoxIndex != 1)
            {
                if (int.TryParse(Regex.Replace(ComboBox1_Text, pattern, ""), out x))
                {
                    // Values of 10 and above are left as typed, including any non-digit
                    // characters.
                    if (x >= 0 && x < 10)
                    {
                        SetValue(ComboBox1_TextProperty, "0" + x);
                    }
                }
            }

            if (MonthLettersEnabled == false || _monthBoxIndex != 2)
            {
                if (int.TryParse(Regex.Replace(ComboBox2_Text, pattern, ""), out y))
                {
                    if (y >= 0 && y < 10)
                    {
                        SetValue(ComboBox2_TextProperty, "0" + y);
                    }
                }
            }

            if (MonthLettersEnabled == false || _monthBoxIndex != 3)
            {
                if (int.TryParse(Regex.Replace(ComboBox3_Text, pattern, ""), out z))
                {
                    if (z >= 0 && z < 10)
                    {
                        SetValue(ComboBox3_TextProperty, "0" + z);
                    }
                }
            }
        }

        /// <summary>
        /// Moves keyboard focus from the element that holds it to the next one in tab order;
        /// nothing happens if that element is not a FrameworkElement.
        /// </summary>
        private void MoveFocusToNext()
        {
            TraversalRequest mRequest = new TraversalRequest(FocusNavigationDirection.Next);

            if (Keyboard.FocusedElement is FrameworkElement mFrameworkElement)
            {
                mFrameworkElement.MoveFocus(mRequest);
            }
        }

        /// <summary>
        /// Detaches the handlers from the previous template's boxes before fetching the new parts,
        /// so reapplying a template neither leaves handlers on old elements nor doubles them on new
        /// ones. The text-changed handlers are attached in OnLoaded, not here.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (_dateBox1 != null)
            {
                _dateBox1.LostFocus -= DateBox_LostFocus;
                _dateBox1.DropDownClosed -= DateBox_DropDownClosed;
                _dateBox1.KeyDown -= DateBox_KeyDown;
                _dateBox1.PreviewTextInput -= DateBox_PreviewTextInput;
            }

            if (_dateBox2 != null)
            {
                _dateBox2.LostFocus -= DateBox_LostFocus;
                _dateBox2.DropDownClosed -= DateBox_DropDownClosed;
                _dateBox2.KeyDown -= DateBox_KeyDown;
                _dateBox2.PreviewTextInput -= DateBox_PreviewTextInput;
            }

            if (_dateBox3 != null)
            {
                _dateBox3.LostFocus -= DateBox_LostFocus;
                _dateBox3.DropDownClosed -= DateBox_DropDownClosed;
                _dateBox3.KeyDown -= DateBox_KeyDown;
                _dateBox3.PreviewTextInput -= DateBox_PreviewTextInput;
            }

            _dateBox1 = GetTemplateChild(TemplatePartComboBox1) as SiCComboBox;
            _dateBox2 = GetTemplateChild(TemplatePartComboBox2) as SiCComboBox;
            _dateBox3 = GetTemplateChild(TemplatePartComboBox3) as SiCComboBox;

            if (_dateBox1 != null)
            {
                _dateBox1.SelectedIndex = -1;
                _dateBox1.LostFocus += DateBox_LostFocus;
                _dateBox1.DropDownClosed += DateBox_DropDownClosed;
                _dateBox1.KeyDown += DateBox_KeyDown;
                _dateBox1.PreviewTextInput += DateBox_PreviewTextInput;
            }

            if (_dateBox2 != null)
            {
                _dateBox2.SelectedIndex = -1;
                _dateBox2.LostFocus += DateBox_LostFocus;
                _dateBox2.DropDownClosed += DateBox_DropDownClosed;
                _dateBox2.KeyDown += DateBox_KeyDown;
                _dateBox2.PreviewTextInput += DateBox_PreviewTextInput;
            }

            if (_dateBox3 != null)
            {
                _dateBox3.SelectedIndex = -1;
                _dateBox3.LostFocus += DateBox_LostFocus;
                _dateBox3.DropDownClosed += DateBox_DropDownClosed;
                _dateBox3.KeyDown += DateBox_KeyDown;
                _dateBox3.PreviewTextInput += DateBox_PreviewTextInput;
            }

            // Now that the parts exist, the watermarks for the positions set during construction
            // can be applied.
            UpdateWaterMark();
        }

        /// <summary>
        /// Converts a date in the current thread culture's short date pattern to yyyy-MM-dd, e.g.
        /// 05.03.2024 under dd.MM.yyyy becomes 2024-03-05, and trailing whitespace is allowed.
        /// Input that does not match the pattern exactly is returned unchanged.
        /// </summary>
        public static string ValidateDate(string date)
        {
            DateTime mDateTime;
            CultureInfo mCultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
            DateTimeStyles styles = DateTimeStyles.AllowTrailingWhite;
            string mFormat = mCultureInfo.DateTimeFormat.ShortDatePattern;

            if (DateTime.TryParseExact(date, mFormat, mCultureInfo, styles, out mDateTime))
            {
                return mDateTime.ToString("yyyy-MM-dd");
            }
            else
            {
                return date;
            }
        }

        #region EventHandler
        /// <summary>
        /// Pads and then composes the date whenever a box loses focus; the sender check limits the
        /// padding to events raised by a combo box.
        /// </summary>
        private void DateBox_LostFocus(object sender, EventArgs e)
        {
            if (sender is SiCComboBox)
            {
                ComboBoxes_AddPrecedingZero();
            }

            UpdateDateValue();
        }

        /// <summary>
        /// Choosing an item from a list closes the drop-down and composes the date right away,
        /// without waiting for focus loss.
        /// </summary>
        private void DateBox_DropDownClosed(object sender, EventArgs e)
        {
            UpdateDateValue();
        }

        /// <summary>
        /// Runs as a routed text-changed handler attached in OnLoaded. It first selects any run of
        /// trailing dots so the next keystroke replaces them. It then moves focus on when the whole
        /// text is only digits or only letters and has reached the box's MaxLength, e.g. the fourth
        /// digit in a year box of length 4.
        /// </summary>
        private void DateBox_TextChanged(object sender, EventArgs e)
        {
            if (sender is SiCComboBox mComboBox)
            {
                string mRegxPattern;

                // select trailing dots
                mRegxPattern = @"(\.+)$";

                Match mMatch = Regex.Match(mComboBox.Text, mRegxPattern);

                if (mMatch != null && mMatch.Length > 0)
                {
                    // The old selection is cleared before the range of the dots is selected.
                    mComboBox.SelectionStart = 0;
                    mComboBox.SelectionLength = 0;
                    mComboBox.SelectionStart = mMatch.Index;
                    mComboBox.SelectionLength = mMatch.Length;
                }

                // jump to next field if max characters are reached
                mRegxPattern = @"(\d+)";
                string mMonth = @"[a-zA-Z]+";
                // The anchored pattern matches only when the entire text is digits or entirely
                // letters; mixed text such as 5a gives an unsuccessful match whose Length is 0.
                mMatch = Regex.Match(mComboBox.Text, "^(" + mRegxPattern + "|" + mMonth + ")$");

                if (mMatch != null && mMatch.Length >= mComboBox.MaxLength)
                {
                    MoveFocusToNext();
                }
            }
        }

        private void DateBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Separator keys are marked handled and focus moves on to the next box instead.
            if (_dateSeparators.Contains(e.Key))
            {
                e.Handled = true;
                MoveFocusToNext();
            }
        }
        
        /// <summary>
        /// Filters typed characters by predicting the text after the input: any selected text is
        /// removed and the new text is inserted at the caret. Input that is not accepted is marked
        /// handled, so it does not appear in the box.
        /// </summary>
        private void DateBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is SiCComboBox mComboBox)
            {
                string mStrText = mComboBox.Text;

                if (mComboBox.SelectionStart >= 0 && mComboBox.SelectionLength > 0)
                {
                    mStrText = mStrText.Remove(mComboBox.SelectionStart, mComboBox.SelectionLength);
                }

                string mResult = mStrText.Insert(mComboBox.SelectionStart, e.Text);

                // A box with exactly 12 items is treated as the month box.
                bool mIsDateSelection = mComboBox.Items.Count == 12;
                bool mIsValueSet = int.TryParse(mResult, out int mResultNumber);
                bool mIsValueAccepted = false;
                if (mIsDateSelection && mIsValueSet)
                {
                    // A single digit is always accepted because it may start a valid month; two
                    // digits are accepted only for 1 to 12, so 13 or 00 is rejected.
                    mIsValueAccepted = mResult.Length == 1 || (mResultNumber > 0 && !(mResultNumber > 12));

                    // A valid two-digit month replaces the box text with that month's item, e.g.
                    // 03 becomes the third item, which is the abbreviation when letters are
                    // enabled; the typed character itself is discarded.
                    if (mIsValueAccepted && mResult.Length == 2)
                    {
                        // check for manual input to validate month
                        mComboBox.Text = ((SiCComboBoxItem)mComboBox.Items[mResultNumber - 1]).Content.ToString();
                        e.Handled = true;
                    }
                }
                else
                {
                    // For other boxes, and for non-numeric month input, the text is accepted if
                    // any item starts or ends with it. In the day box, 3 passes because of 03 and
                    // 30, while 35 matches no item and is rejected; month abbreviations are
                    // compared ignoring case.
                    foreach (SiCComboBoxItem item in mComboBox.Items)
                    {
                        string mItemValue = item.Content.ToString();

                        if ((mIsDateSelection && MonthLettersEnabled && mItemValue.ToUpper().StartsWith(mResult.ToUpper())) 
                            || mItemValue.StartsWith(mResult) || mItemValue.EndsWith(mResult))
                        {
                            mIsValueAccepted = true;
                            break;
                        }
                    }
                }

                // reject value
                if (!mIsValueAccepted)
                {
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region Loaded/Unloaded
        /// <summary>
        /// AddHandler on the routed TextChanged event catches the text changes that bubble up from
        /// inside each box.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _dateBox1?.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(DateBox_TextChanged));
            _dateBox2?.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(DateBox_TextChanged));
            _dateBox3?.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(DateBox_TextChanged));

            SiCLanguageManager.CultureChanged += OnCultureChanged;
        }
        /// <summary>
        /// Removing with a new delegate instance works because delegate equality compares the
        /// target and the method.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _dateBox1?.RemoveHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(DateBox_TextChanged));
            _dateBox2?.RemoveHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(DateBox_TextChanged));
            _dateBox3?.RemoveHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(DateBox_TextChanged));

            SiCLanguageManager.CultureChanged -= OnCultureChanged;
        }
        #endregion

        /// <summary>
        /// A culture change can reorder the pattern and change the translated month names, so the
        /// whole setup runs again.
        /// </summary>
        private void OnCultureChanged(object sender, CultureChangeEventArgs e)
        {
            SetupDateSelector();
        }

        /// <summary>
        /// Names under which the template has to provide the three boxes.
        /// </summary>
        private const string TemplatePartComboBox1 = "PART_DateBox1";
        private const string TemplatePartComboBox2 = "PART_DateBox2";
        private const string TemplatePartComboBox3 = "PART_DateBox3";
    }
}
