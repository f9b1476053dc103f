/*
 * Builds a list row for entering partial leave hours on one day: the bound Date and Day sit
 * stacked in the first column, the bound WorkHours in the second, and an editable LeaveHours entry
 * in the third, with two red bars between them. The entry's TextChanged handler checks each
 * keystroke and its Unfocused handler checks the finished value. Both clear rejected input, raise
 * an alert under ESGlobalSettings.MessagingCenterPartialLeaveAlert and post a MessagingCenterData
 * holding the row's date and either the accepted text or "0" under the "abc" message. The two
 * handlers coordinate through the flags ESGlobalSettings.TextChangeAlert and TextUnFocus, which
 * are shared by every cell. On Appearing, a row that has leave text and whose hidden IsHoliday
 * text is "1" swaps the entry for a read-only label.
 */
using System;

using Xamarin.Forms;
using ESAnywhere.Models;
using ESAnywhere.Views;

using System.Globalization;
using ESAnywhere.Controls;
using ESAnywhere.Core.IOC;
using ESAnywhere.Core.Device;



namespace ESAnywhere.ViewCells
{
    public class PartialLeaveCell : ViewCell
    {
        public ExtendedEntry hours;
        /// <summary>
        /// The whole view and all three event handlers are built here, and the handlers close over
        /// the local controls. Messages are sent with this cell as sender, so subscribers must
        /// subscribe with PartialLeaveCell as the sender type to receive them.
        /// </summary>
        public PartialLeaveCell()
        {

            // Every row height and column width below is a fraction of the OriginX and OriginY
            // values read from the IDevice display, so the cell needs an IDevice from the Resolver
            // before it is built.
            var display = new DeviceSpecificProperties(Resolver.Resolve<IDevice>().Display);
            var SizeOriginX = display.OriginX;
            var SizeOriginY = display.OriginY;

            // The six absolute columns take 0.971 of OriginX; with OriginX 400 they are 124.8,
            // 1.2, 124.8, 1.2, 136 and 0.4 wide. With OriginY 700 each of the two rows is 21 high.
            Grid viewGrid = new Grid
            {
                
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = 0,
                BackgroundColor = Color.White,
                HeightRequest = 35,
                WidthRequest = SizeOriginX,
                RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(SizeOriginY * 0.03, GridUnitType.Absolute) },
                            new RowDefinition { Height = new GridLength(SizeOriginY *0.03, GridUnitType.Absolute) },
                        },
                
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(SizeOriginX  *  0.312 , GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength(SizeOriginX * 0.003, GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength( SizeOriginX * 0.312, GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength(SizeOriginX * 0.003, GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength(SizeOriginX*0.34, GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength(SizeOriginX*0.001, GridUnitType.Absolute) },
                        }
            };

            // Uses the same two row heights as the outer grid so that Date and Day line up with
            // its rows; its width of 0.315 of OriginX equals the first column plus the first bar.
            Grid DateDayGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = 0,
                BackgroundColor = Color.Transparent,
                HeightRequest = 35,
                WidthRequest = SizeOriginX * 0.315,
                RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(SizeOriginY *0.03, GridUnitType.Absolute) },
                            new RowDefinition { Height = new GridLength(SizeOriginY *0.03, GridUnitType.Absolute) },
                        },
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        }
            };

            // Wraps the entry in a single star cell so that padding can be set per platform
            // without changing the outer column width.
            Grid leaveHoursGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.Transparent,
                HeightRequest = 35,
                WidthRequest = SizeOriginX,
                RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                        },
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        }
            };

            // Non-iOS platforms get 10 units of horizontal padding only; iOS gets 5 on every side.
            if (Device.OS != TargetPlatform.iOS)
            {
                leaveHoursGrid.Padding = new Thickness(10, 0, 10, 0);
            }
            else
            {
                leaveHoursGrid.Padding = new Thickness(5, 5, 5, 5);
            }
            

            Label Date = new Label
            {
                FontSize = 13,
                TextColor = Color.Gray,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Date.Text is read again each time a message is built, so every MessagingCenterData
            // carries the row's current bound date.
            Date.SetBinding(Label.TextProperty, "Date");
            DateDayGrid.Children.Add(Date,0,1,0,1);

            Label Day = new Label
            {
                FontSize = 13,
                TextColor = Color.Gray,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            Day.SetBinding(Label.TextProperty, "Day");
            // Day goes in the second row of the inner grid, under Date.
            DateDayGrid.Children.Add(Day, 0, 1, 1, 2);
            // The inner grid spans both outer rows of column 0.
            viewGrid.Children.Add(DateDayGrid, 0, 1, 0, 2);


            // The text is transparent, so the label is invisible; it exists to hold the bound
            // IsHoliday value that the Appearing handler compares with "1".
            Label IsHoliday = new Label
            {
                FontSize = 13,
                TextColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            IsHoliday.SetBinding(Label.TextProperty, "IsHoliday");
            // Placed in column 5, which is only 0.001 of OriginX wide.
            viewGrid.Children.Add(IsHoliday, 5, 6, 0, 1);

            Label WorkHoursLabel = new Label
            {
                FontSize = 13,
                TextColor = Color.Gray,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // This text is parsed in both handlers as the upper bound for leave hours.
            WorkHoursLabel.SetBinding(Label.TextProperty, "WorkHours");
            viewGrid.Children.Add(WorkHoursLabel, 2, 3, 0, 2);
            

            // A numeric keyboard with placeholder "0"; typed text is validated by the handlers
            // below.
            ExtendedEntry LeaveHoursEntry = new ExtendedEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#d65c5c"),
                BackgroundColor = Color.Transparent,
                Keyboard = Keyboard.Numeric,
                Placeholder = "0",
                HasBorder = true,
                XAlign = TextAlignment.Center,
                FontSize = 13
            };
            // Entry.Text binds two-way by default, so accepted and cleared text both flow back to
            // the LeaveHours property of the binding context.
            LeaveHoursEntry.SetBinding(Entry.TextProperty, "LeaveHours");

            leaveHoursGrid.Children.Add(LeaveHoursEntry, 0, 1, 0, 1);
            viewGrid.Children.Add(leaveHoursGrid, 4, 5, 0, 2);

            // Red bars fill the 0.003-wide columns 1 and 3 and separate the three data columns.
            viewGrid.Children.Add(new BoxView { Color=Color.FromHex("#d65c5c"), HeightRequest=35}, 1, 2, 0, 2);
            viewGrid.Children.Add(new BoxView { Color=Color.FromHex("#d65c5c"), HeightRequest=35}, 3, 4, 0, 2);


            // Validates the final value when the entry loses focus. It repeats the keystroke
            // checks, but it also reports "0" for empty text and rejects values that are not
            // quarter hours.
            LeaveHoursEntry.Unfocused += (sender, e) =>
            {
                
                // TextUnFocus is set by TextChanged when the text ends in a single decimal digit
                // of 7, 2 or 5. In that case TextChanged left the quarter check to this handler,
                // so only that check is made here and the flag is cleared.
                if (!ESGlobalSettings.TextUnFocus)
                {
                    // The separator is refreshed on every call, so a separator change made while
                    // the row is on screen is used at once.
                    ESGlobalSettings.gStrDecimal_Seperator = ESProperties.Constant.Get_Decimal_Separator();

                    // Empty text takes the else branch below and reports "0"; null text and the
                    // literal zero, "0" followed by the separator and "0", send nothing at all.
                    if (LeaveHoursEntry.Text != string.Empty)
                    {
                        if (LeaveHoursEntry.Text != null)
                        {
                            if (LeaveHoursEntry.Text != "0" + ESGlobalSettings.gStrDecimal_Seperator + "0")
                            {
                                double ResLeaveHrs = 0;
                                // AllowDecimalPoint permits no sign or thousands separator, so
                                // "-1" fails here and lands in the invalid-hours branch. A comma
                                // is always read as the decimal point, so "2,5" parses as 2.5.
                                if (double.TryParse(LeaveHoursEntry.Text.Replace(",", "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out ResLeaveHrs))
                                {

                                    double LeaveHrsValue = Double.Parse(LeaveHoursEntry.Text.Replace(",", "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                                    // Double.Parse throws if the WorkHours text cannot be read as
                                    // a number under the same comma-to-dot rule.
                                    double WorkHrsValue = Double.Parse(WorkHoursLabel.Text.Replace(",", "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);

                                    if (LeaveHrsValue < 0)
                                    {
                                        // Each rejection below follows the same order: it clears
                                        // the text, sends the alert and then reports "0" for the
                                        // date.
                                        LeaveHoursEntry.Text = string.Empty;
                                        MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Please enter valid hours.");

                                        var messageModel = new MessagingCenterData();
                                        messageModel.Date = Date.Text;
                                        messageModel.LeaveHours = "0";
                                        MessagingCenter.Send(this, "abc", messageModel);
                                        return;
                                    }
                                    else if (LeaveHrsValue > WorkHrsValue)
                                    {
                                        LeaveHoursEntry.Text = string.Empty;
                                        MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Please enter hours less than or equal to Work Hours");

                                        var messageModel = new MessagingCenterData();
                                        messageModel.Date = Date.Text;
                                        messageModel.LeaveHours = "0";
                                        MessagingCenter.Send(this, "abc", messageModel);
                                        return;
                                    }
                                    else
                                    {


                                        // LeaveHrsValue.ToString() formats with the current
                                        // culture, while the split character comes from
                                        // Get_Decimal_Separator; Convert.ToChar throws unless that
                                        // separator is exactly one character.
                                        string decimalSeperator = ESGlobalSettings.gStrDecimal_Seperator;

                                        // 1.25 formats as "1.25" and splits into "1" and "25"; a
                                        // whole number such as 2 gives a single part and skips the
                                        // digit check.
                                        string[] EnteredHours = LeaveHrsValue.ToString().Split(Convert.ToChar(decimalSeperator));


                                        if (EnteredHours.Length > 1)
                                        {
                                            // 1.125 has the fraction "125", which is three digits,
                                            // so it is rejected here before the quarter check is
                                            // reached.
                                            if (EnteredHours[1].Length > 2)
                                            {
                                                LeaveHoursEntry.Text = string.Empty;
                                                ESGlobalSettings.MessagingCenterAlert = true;
                                                MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Upto 2 Decimal values allowed.");


                                                var messageModel = new MessagingCenterData();
                                                messageModel.Date = Date.Text;
                                                messageModel.LeaveHours = "0";
                                                MessagingCenter.Send(this, "abc", messageModel);
                                                return;
                                            }
                                            else
                                            {
                                                // Reports the typed text before the quarter check
                                                // below. For "1.3" a receiver first gets "1.3" and
                                                // then "0" once the check fails.
                                                var messageModel = new MessagingCenterData();
                                                messageModel.Date = Date.Text;
                                                messageModel.LeaveHours = LeaveHoursEntry.Text;
                                                MessagingCenter.Send(this, "abc",messageModel);
                                            }

                                        }

                                        // Reached by whole numbers and by fractions of up to two
                                        // digits. For example, 2.75 % 0.25 is 0 and passes, while
                                        // 1.3 % 0.25 is about 0.05 and is rejected.
                                        if (LeaveHrsValue % 0.25 != 0)
                                        {
                                            LeaveHoursEntry.Text = string.Empty;
                                            ESGlobalSettings.MessagingCenterAlert = true;
                                            MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Please enter data in multiples of 0.25.");

                                            var messageModel = new MessagingCenterData();
                                            messageModel.Date = Date.Text;
                                            messageModel.LeaveHours = "0";
                                            MessagingCenter.Send(this, "abc", messageModel);
                                            return;
                                        }

                                    }
                                    
                                }
                                else
                                {
                                    // Reached by text that fails the parse, such as letters or a
                                    // leading minus sign.
                                    LeaveHoursEntry.Text = string.Empty;

                                    MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Please enter valid hours..");

                                    var messageModel = new MessagingCenterData();
                                    messageModel.Date = Date.Text;
                                    messageModel.LeaveHours = "0";
                                    MessagingCenter.Send(this, "abc", messageModel);
                                    return;
                                }

                            }
                        }
                    }
                    else
                    {
                        // Clearing the entry counts as zero leave for that date.
                        var messageModel = new MessagingCenterData();
                        messageModel.Date = Date.Text;
                        messageModel.LeaveHours = "0";
                        MessagingCenter.Send(this, "abc", messageModel);
                        return;
                    }
                    
                }
                else
                {
                    // The flag is cleared first so that the next loss of focus runs the full
                    // validation again.
                    ESGlobalSettings.TextUnFocus = false;
                    var messageModel = new MessagingCenterData();
                    messageModel.Date = Date.Text;
                    // If the text is null, TryParse below fails and the message carries a null
                    // LeaveHours.
                    messageModel.LeaveHours = LeaveHoursEntry.Text;
                    // A value left as typed, such as "1.2", that is not a quarter is rejected
                    // like in the branch above.
                    double DeferredHrs = 0;
                    // The deferred value passes only as a quarter: for example, 1.5 is sent as
                    // typed, while 1.7 or 1.2 is cleared and reported as "0".
                    if (double.TryParse(LeaveHoursEntry.Text?.Replace(",", "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out DeferredHrs) && DeferredHrs % 0.25 != 0)
                    {
                        LeaveHoursEntry.Text = string.Empty;
                        MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Please enter data in multiples of 0.25.");
                        messageModel.LeaveHours = "0";
                    }
                    // This branch always sends exactly one message, with either the kept text or
                    // "0".
                    MessagingCenter.Send(this, "abc", messageModel);
                }
            };

            // TextChanged validates on every keystroke. Setting Text to empty inside this handler
            // raises TextChanged again once this handler has returned, as Xamarin.Forms holds back
            // a set of Text made while Text is being set. TextChangeAlert is set with each such
            // clear so that the nested call takes the else branch, resets the flag and skips
            // validation.
            LeaveHoursEntry.TextChanged += (sender, e) =>
            {
                // Refreshed on every keystroke, as in Unfocused.
                ESGlobalSettings.gStrDecimal_Seperator = ESProperties.Constant.Get_Decimal_Separator();

                // When the flag is set, this call is the one caused by an earlier clear, so it
                // goes to the reset branch at the end.
                if (!ESGlobalSettings.TextChangeAlert)
                {
                    // Empty text, null text and the literal zero send nothing on a keystroke; an
                    // emptied entry is reported as "0" only when it loses focus.
                    if (LeaveHoursEntry.Text != string.Empty)
                    {
                        if (LeaveHoursEntry.Text != null)
                        {
                            if (LeaveHoursEntry.Text != "0" + ESGlobalSettings.gStrDecimal_Seperator + "0")
                            {
                                double ResLeaveHrs = 0;
                                // The parse follows the same rules as in Unfocused, so "-1" and
                                // letters are rejected by the final else branch.
                                if (double.TryParse(LeaveHoursEntry.Text.Replace(",", "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out ResLeaveHrs))
                                {
                                    double LeaveHrsValue = Double.Parse(LeaveHoursEntry.Text.Replace(",", "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                                    // The WorkHours text must parse, or Double.Parse throws on the
                                    // keystroke.
                                    double WorkHrsValue = Double.Parse(WorkHoursLabel.Text.Replace(",", "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);

                                    if (LeaveHrsValue < 0)
                                    {
                                        LeaveHoursEntry.Text = string.Empty;
                                        // The flag is set after the clear, which follows the order
                                        // described above.
                                        ESGlobalSettings.TextChangeAlert = true;
                                        MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Please enter valid hours.");

                                        var messageModel = new MessagingCenterData();
                                        messageModel.Date = Date.Text;
                                        messageModel.LeaveHours = "0";
                                        MessagingCenter.Send(this, "abc", messageModel);
                                        return;
                                    }
                                    else if (LeaveHrsValue > WorkHrsValue)
                                    {
                                        LeaveHoursEntry.Text = string.Empty;
                                        ESGlobalSettings.TextChangeAlert = true;
                                        MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Please enter hours less than or equal to Work Hours");

                                        var messageModel = new MessagingCenterData();
                                        messageModel.Date = Date.Text;
                                        messageModel.LeaveHours = "0";
                                        MessagingCenter.Send(this, "abc", messageModel);
                                        return;
                                    }
                                    else
                                    {
                                        string decimalSeperator = ESGlobalSettings.gStrDecimal_Seperator;

                                        // Typing "1." gives the value 1, which formats as "1" with
                                        // no separator, so it takes the whole-number branch and
                                        // "1." is reported as typed.
                                        string[] EnteredHours = LeaveHrsValue.ToString().Split(Convert.ToChar(decimalSeperator));


                                        if (EnteredHours.Length > 1)
                                        {
                                            // No return follows this rejection. Because the
                                            // fraction has more than one digit, control goes on to
                                            // the else branch below, where the flag set here is
                                            // cleared again.
                                            if (EnteredHours[1].Length > 2)
                                            {
                                                LeaveHoursEntry.Text = string.Empty;
                                                ESGlobalSettings.TextChangeAlert = true;
                                                MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Upto 2 Decimal values allowed.");


                                                var messageModel = new MessagingCenterData();
                                                messageModel.Date = Date.Text;
                                                messageModel.LeaveHours = "0";
                                                MessagingCenter.Send(this, "abc", messageModel);
                                            }

                                            // A formatted double contains at most one separator,
                                            // so a split into more than one part always gives
                                            // exactly two here.
                                            if (EnteredHours.Length == 2)
                                            {
                                                // The single digits 7, 2 and 5 are what a user types
                                                // on the way to .75, .25 and .5. Nothing is sent or
                                                // rejected for them; TextUnFocus hands the quarter
                                                // check to Unfocused.
                                                if (EnteredHours[1] == "7" || EnteredHours[1] == "2" || EnteredHours[1] == "5")
                                                {
                                                    ESGlobalSettings.TextUnFocus = true;
                                                    return;
                                                }
                                                else
                                                {
                                                    // The flag is set at this point only by the
                                                    // three-digit rejection earlier in this same call.
                                                    if (!ESGlobalSettings.TextChangeAlert)
                                                    {
                                                        // Typing on from "1.2" to "1.25" passes here,
                                                        // because 1.25 % 0.25 is 0; "1.3" is rejected.
                                                        if (LeaveHrsValue % 0.25 != 0)
                                                        {
                                                            LeaveHoursEntry.Text = string.Empty;
                                                            ESGlobalSettings.TextChangeAlert = true;
                                                            MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Please enter data in multiples of 0.25.");

                                                            var messageModel = new MessagingCenterData();
                                                            messageModel.Date = Date.Text;
                                                            messageModel.LeaveHours = "0";
                                                            MessagingCenter.Send(this, "abc", messageModel);
                                                        }
                                                        else
                                                        {
                                                            var messageModel = new MessagingCenterData();
                                                            messageModel.Date = Date.Text;
                                                            // Sends the raw text rather than the parsed value,
                                                            // so the receiver gets the user's separator and
                                                            // digits.
                                                            messageModel.LeaveHours = LeaveHoursEntry.Text;
                                                            MessagingCenter.Send(this, "abc", messageModel);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Clears the flag set by the three-digit rejection
                                                        // in this call.
                                                        ESGlobalSettings.TextChangeAlert = false;
                                                    }

                                                }
                                            }



                                        }
                                        else
                                        {
                                            // A value whose formatted form has no separator is
                                            // normally whole and passes. This check can fail only
                                            // when the formatted form does not contain the
                                            // configured separator character.
                                            if (LeaveHrsValue % 0.25 != 0)
                                            {
                                                LeaveHoursEntry.Text = string.Empty;
                                                ESGlobalSettings.TextChangeAlert = true;
                                                MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Please enter data in multiples of 0.25.");
                                                return;
                                            }
                                            else
                                            {
                                                // The parsed value can be whole while the text is
                                                // long; for example, "10.00" or "1.000" parses to a
                                                // whole number, but its text is longer than four
                                                // characters and is cleared.
                                                if (LeaveHoursEntry.Text.Length > 4)
                                                {
                                                    // This clear does not set TextChangeAlert, so the
                                                    // call it causes goes through the main branch, finds
                                                    // empty text and does nothing.
                                                    LeaveHoursEntry.Text = string.Empty;
                                                    MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Upto 2 Decimal values allowed.");

                                                    var messageModel = new MessagingCenterData();
                                                    messageModel.Date = Date.Text;
                                                    messageModel.LeaveHours = "0";
                                                    MessagingCenter.Send(this, "abc", messageModel);
                                                    return;
                                                }
                                                else
                                                {
                                                    var messageModel = new MessagingCenterData();
                                                    messageModel.Date = Date.Text;
                                                    messageModel.LeaveHours = LeaveHoursEntry.Text;
                                                    MessagingCenter.Send(this, "abc", messageModel);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // This rejection also sets the flag, so the call caused by its
                                    // clear takes the reset branch.
                                    LeaveHoursEntry.Text = string.Empty;
                                    ESGlobalSettings.TextChangeAlert = true;
                                    MessagingCenter.Send(this, ESGlobalSettings.MessagingCenterPartialLeaveAlert, "Please enter valid hours..");

                                    var messageModel = new MessagingCenterData();
                                    messageModel.Date = Date.Text;
                                    messageModel.LeaveHours = "0";
                                    MessagingCenter.Send(this, "abc", messageModel);
                                    return;
                                }

                            }
                        }
                    }

                }
                else
                {
                    // The flag is cleared first so that the next keystroke is validated normally.
                    ESGlobalSettings.TextChangeAlert = false;
                    if (LeaveHoursEntry.Text != string.Empty)
                    {
                        // Convert.ToInt32 reads only whole-number text, so this comparison expects
                        // both the entry and WorkHours to hold integers.
                        if (Convert.ToInt32(LeaveHoursEntry.Text) > Convert.ToInt32(WorkHoursLabel.Text))
                        {
                            LeaveHoursEntry.Text = string.Empty;
                        }
                    }
                }
            };

            // Runs each time the cell appears. Assigning Text here raises TextChanged, so the
            // loaded value goes through keystroke validation again.
            this.Appearing += (sender, e) =>
            {
                if (LeaveHoursEntry.Text != null)
                {
                    if (LeaveHoursEntry.Text != string.Empty)
                    {
                        // Leading zeros are stripped: "08" becomes "8", "0.5" becomes ".5" and "0"
                        // becomes empty.
                        LeaveHoursEntry.Text = LeaveHoursEntry.Text.TrimStart('0');
                        // The holiday swap is checked only when the row already has leave text; an
                        // empty holiday row keeps its editable entry.
                        if (IsHoliday.Text == "1")
                        {
                            // The label gets a copy of the text at this moment, not a binding, so
                            // later changes to LeaveHours do not show in it.
                            Label label = new Label
                            {
                                Text = LeaveHoursEntry.Text,
                                FontSize = 13,
                                TextColor = Color.Gray,
                                HorizontalTextAlignment = TextAlignment.Center,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand
                            };
                            // Removing the entry leaves only the gray label in the cell, and the
                            // gray row background marks the day as a holiday.
                            leaveHoursGrid.Children.Remove(LeaveHoursEntry);
                            leaveHoursGrid.Children.Add(label, 0, 1, 0, 1);
                            viewGrid.BackgroundColor = Color.FromHex("#dcdcdc");
                        }
                        
                    }

                }

                
             };


            // The finished outer grid becomes the cell's content; every handler above acts on
            // controls inside it.
            View = viewGrid;
        }
    }
}
