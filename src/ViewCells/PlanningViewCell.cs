/*
 * Builds one row of a planning list. The left block holds a day number, a three-letter weekday and
 * an hours entry. The right block holds a comment editor and a zoom image. The constructor lays
 * out the grids once, sized from the display origin values. SetPlanningValue then fills the
 * controls from a PlanningItem and picks colours and which inputs are enabled, based on FromDate
 * against today, the freeze flags and TimeSheetStatus. Callers read the input back through
 * HoursEntered and CommentsEntered, and a zoom tap sends a "Comments" message when ZoomEnable is
 * true.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.ServiceLocation;
using ESAnywhere.Models;
using Xamarin.Forms;
using ESAnywhere.Core.Device;
using ESAnywhere.Core.IOC;
using ESAnywhere.Core;
using ESAnywhere.Controls;
using System.Globalization;

namespace ESAnywhere.ViewCells
{
	public class PlanningViewCell : ViewCell
	{
		private Label date; 
		private Label day;
		private Label commentsLbl;
		public ExtendedEntry hours;
		public ExtendedEditor comments; 

		/// <summary>
		/// X and Y come from the device's OriginX and OriginY and size the row: the row is X*0.19
		/// high, the left column is Y*0.11 wide and the zoom column is X*0.09 wide.
		/// </summary>
		private double X;
		private double Y;

		private Grid internalGrid;
		public Image zoom;
		private TapGestureRecognizer tap;

		/// <summary>
		/// SetPlanningValue sets these flags. ZoomEnable decides whether a zoom tap sends anything,
		/// and ReadOnly is sent with that message as text.
		/// </summary>
		public bool ZoomEnable, ReadOnly,HoursEnable;
		private bool hoursFocus;

		/// <summary>
		/// This flag is meaningful only right after HoursEntered is read, because that getter
		/// clears it and then sets it when parsing fails.
		/// </summary>
		public bool isInValidHours{
			get;
			set;
		}

		public int TimesheetStatus{ get; set; }

		/// <summary>
		/// Commas become dots before parsing with the invariant culture, so "7,5" gives 7.5. Only a
		/// decimal point is allowed, so a sign, a space or a thousands separator fails:
		/// isInValidHours becomes true and "0" is returned. The result is formatted with the
		/// current culture, and the setter discards its value.
		/// </summary>
		public string HoursEntered
		{
			set{ }
			get{
				isInValidHours = false;
				if (string.IsNullOrEmpty(hours.Text))
					return "0.0";
				double hoursEnter = 0;
				if (!double.TryParse(hours.Text.Replace(",", "."), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out hoursEnter))
				{
					isInValidHours = true;
				}
				return hoursEnter.ToString();
			}
		}

		/// <summary>
		/// Null text is returned as an empty string. Any other text is returned unchanged, and the
		/// setter ignores its value.
		/// </summary>
		public string CommentsEntered
		{
			set{ }
			get{
				if (string.IsNullOrEmpty(comments.Text))
					return "";
				return comments.Text;
			}
		}

		/// <summary>
		/// The getter returns the last value assigned, not whether the entry is actually focused
		/// now.
		/// </summary>
		public bool HoursFocus{
			set{ 
				hoursFocus = false;
				hoursFocus = value;
				if (hoursFocus)
					hours.Focus ();
				else
					hours.Unfocus ();
			}
			get{ 
				return hoursFocus;
			}
		}

		IDevice _device=Resolver.Resolve<IDevice>();

		/// <summary>
		/// These colours persist between SetPlanningValue calls. In the past-day branch, a platform
		/// other than Android or iOS keeps the previous textColor.
		/// </summary>
		Color textColor= Color.Transparent;

		Color bgColor=Color.Transparent;

		public PlanningViewCell ()
		{
			// The field initializer has already resolved _device by the time this runs.
			var deviceProperties = new DeviceSpecificProperties (_device.Display);

			X = deviceProperties.OriginX;
			Y = deviceProperties.OriginY;

			date = new Label () {				
				FontSize = 12,
				HorizontalOptions=LayoutOptions.Center,
				VerticalOptions=LayoutOptions.Center,
				TextColor=Color.FromHex("#d65c5c"),
				HorizontalTextAlignment=TextAlignment.Center,
				VerticalTextAlignment=TextAlignment.Center				
			};
			day = new Label () {				
				FontSize = 12, 
				HorizontalOptions=LayoutOptions.Center,
				VerticalOptions=LayoutOptions.Center, 
				TextColor=Color.FromHex("#d65c5c"),
				HorizontalTextAlignment=TextAlignment.Center,
				VerticalTextAlignment=TextAlignment.Center,
			};
			hours = new ExtendedEntry {
				HorizontalOptions=LayoutOptions.FillAndExpand,
				VerticalOptions=LayoutOptions.FillAndExpand,
				TextColor=Color.FromHex("#d65c5c"),	
				BackgroundColor=Color.Transparent,
				Placeholder="0.0",
				HasBorder = true,
				XAlign=TextAlignment.End,
				Keyboard=Keyboard.Numeric ,
				FontSize=15
			};

			comments = new ExtendedEditor {	
				HorizontalOptions=LayoutOptions.FillAndExpand,
				VerticalOptions=LayoutOptions.FillAndExpand,
				BackgroundColor=Color.FromHex("#f2ae94"),
				TextColor=Color.FromHex("#d65c5c"),	
				Keyboard=Keyboard.Text,
				FontSize=16,
				Enable=false,
			};

			commentsLbl = new Label () {	
				BackgroundColor=Color.FromHex("#f2ae94"),
				HorizontalOptions=LayoutOptions.FillAndExpand,
				VerticalOptions=LayoutOptions.FillAndExpand,
				TextColor=Color.FromHex("#d65c5c"),	
				HorizontalTextAlignment=TextAlignment.Center,
				FontSize=15
			};

			zoom = new Image () {
				Source="Zoom.png",
				BackgroundColor=Color.FromHex("#f2ae94"),
				WidthRequest=X*0.09,
			};

			 // This is a two-by-two grid: date top left, weekday top right, and the hours entry
			 // across both columns of the bottom row, because the right and bottom indexes are
			 // exclusive.
			 internalGrid = new Grid(){
				ColumnSpacing=0,
				RowSpacing=0,
				Padding=new Thickness(0,0,0,0),
				BackgroundColor=Color.FromHex("#f2ae94"),
				VerticalOptions=LayoutOptions.FillAndExpand
			};

			internalGrid.RowDefinitions= new RowDefinitionCollection()
			{
				new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } ,
				new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } 
			};

			internalGrid.ColumnDefinitions= new ColumnDefinitionCollection()
			{
				new ColumnDefinition { Width= new GridLength(1,GridUnitType.Star) },
				new ColumnDefinition { Width= new GridLength(1,GridUnitType.Star) } 
			};

			internalGrid.Children.Add (date, 0, 1, 0, 1);
			internalGrid.Children.Add (day, 1, 2, 0, 1);
			internalGrid.Children.Add (hours, 0, 2, 1, 2);

			// A black background with one unit of column spacing and a half-unit top padding shows
			// as thin separator lines between the blocks and between rows.
			Grid parentGrid = new Grid(){
				ColumnSpacing=1,
				RowSpacing=0,
				WidthRequest=X,
				Padding=new Thickness(0,0.5,0,0),
				BackgroundColor=Color.Black,
			};

			parentGrid.RowDefinitions= new RowDefinitionCollection()
			{
				new RowDefinition { Height = new GridLength(X*0.19,GridUnitType.Absolute)}
			};

			parentGrid.ColumnDefinitions=new ColumnDefinitionCollection()
			{
				new ColumnDefinition { Width=new GridLength(Y*0.11,GridUnitType.Absolute)},
				new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } 
			};

			// The zoom column uses the same X*0.09 as the zoom image's WidthRequest, and the
			// editor takes the remaining width.
			Grid gridComment=new Grid () {
				ColumnSpacing=0,
				RowSpacing=0,
				Padding=0,

				BackgroundColor=Color.FromHex("#f2ae94"),
				VerticalOptions=LayoutOptions.FillAndExpand
			};

			gridComment.RowDefinitions= new RowDefinitionCollection()
			{
				new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } 
			};

			gridComment.ColumnDefinitions=new ColumnDefinitionCollection()
			{
				new ColumnDefinition { Width=new GridLength(1,GridUnitType.Star)},
				new ColumnDefinition { Width = new GridLength(X*0.09, GridUnitType.Absolute)}
			};

			gridComment.Children.Add (comments, 0, 0);
			gridComment.Children.Add (zoom, 1, 0);

			parentGrid.Children.Add (internalGrid, 0, 0);
			parentGrid.Children.Add (gridComment, 1, 0);


			View = parentGrid;

			// Setting ext.Text to the trimmed text raises TextChanged again. That second call sees
			// exactly 100 characters, so it does nothing.
			comments.TextChanged+=(sender, e)=>{
				ExtendedEditor ext = sender as ExtendedEditor;
				var str = ext.Text;
				if(str.Length>100)
				{
					// Text over 100 characters is cut back to 100 at once, with one alert.
					str=str.Remove (100);
					ext.Text = str;
					App.Locator.Leaves.dialogs.AlertAsync("Please enter character less than 100", "Message", "OK");
				}
			};

			tap = new TapGestureRecognizer ();
			zoom.GestureRecognizers.Add (tap);

			tap.Tapped += (sender, e) => {

				// ReadOnly is sent as "True" or "False", and comments.Text is sent as is, which
				// may be null.
				string[] sendValues={comments.Text,ReadOnly.ToString()};

				if (ZoomEnable)
					MessagingCenter.Send<PlanningViewCell, string[]> (this, "Comments",sendValues);
			};

		}

		/// <summary>
		/// The branch order matters: future dates first, then the freeze flags, then past unfrozen
		/// days, then today. For example, an item dated today with TaskFreezed "Yes" takes the
		/// freeze branch, so it is grey and read-only but still zoomable. The future branch does
		/// not touch ReadOnly, so it keeps the cell's previous value.
		/// </summary>
		public void SetPlanningValue(PlanningItem objPlanningItem)
		{
			BindingContext = objPlanningItem;
			TimesheetStatus = objPlanningItem.TimeSheetStatus;

			if (objPlanningItem.FromDate > DateTime.Today) {
				textColor = Color.FromHex ("#a8a8a8");
				bgColor = Color.FromHex ("#d0d0d0");

				hours.IsEnabled = false;
				comments.IsEnabled = false;
				comments.Enable = false;
				ZoomEnable = false;
				HoursEnable = false;
			} 
			else if (objPlanningItem.HoursFreezed == "Yes" || objPlanningItem.TaskFreezed == "Yes") 
			{
				textColor = Color.FromHex ("#a8a8a8");
				bgColor = Color.FromHex ("#d0d0d0");

				hours.IsEnabled = false;
				comments.IsEnabled = false;
				comments.Enable = false;
				ZoomEnable = true;
				HoursEnable = false;
				ReadOnly = true;

			}
			else if (objPlanningItem.FromDate < DateTime.Today && objPlanningItem.HoursFreezed != "Yes" && objPlanningItem.TaskFreezed != "Yes") 
			{
				if (Device.OS == TargetPlatform.Android) {
					textColor = Color.FromHex ("#803215");
				}

				if (Device.OS == TargetPlatform.iOS) {
					textColor = Color.Black;
				}
				
				bgColor = Color.FromHex ("#f2ae94");

				// On past editable days, Monday, Wednesday, Friday and Sunday get the lighter
				// shade, so adjacent days alternate.
				if (objPlanningItem.PlanningDayOfWeek == DayOfWeek.Monday || objPlanningItem.PlanningDayOfWeek == DayOfWeek.Wednesday || objPlanningItem.PlanningDayOfWeek == DayOfWeek.Friday || objPlanningItem.PlanningDayOfWeek == DayOfWeek.Sunday)
					bgColor = Color.FromHex ("#f9ddd2");

				hours.IsEnabled = true;
				comments.IsEnabled = true;
				comments.Enable = true;
				ZoomEnable = true;
				ReadOnly = false;
				HoursEnable = true;

				// TimeSheetStatus 1 or 2 overrides the editable setup above with the grey,
				// read-only state, but zooming stays allowed.
				if (objPlanningItem.TimeSheetStatus == 1 || objPlanningItem.TimeSheetStatus == 2) {
					textColor = Color.FromHex ("#a8a8a8");
					bgColor = Color.FromHex ("#d0d0d0");

					hours.IsEnabled = false;
					comments.IsEnabled = false;
					comments.Enable = false;
					ZoomEnable = true;
					HoursEnable = false;
					ReadOnly = true;
				}
			}
			else if (objPlanningItem.FromDate == DateTime.Today) 
			{
				bgColor = Color.White;

				textColor = Color.FromHex ("#d65c5c");

				hours.IsEnabled = true;
				comments.IsEnabled = true;
				comments.Enable = true;
				ZoomEnable = true;
				HoursEnable = true;
				ReadOnly = false;

				if (objPlanningItem.TimeSheetStatus == 1 || objPlanningItem.TimeSheetStatus == 2) {
					textColor = Color.FromHex ("#a8a8a8");
					bgColor = Color.FromHex ("#d0d0d0");

					hours.IsEnabled = false;
					comments.IsEnabled = false;
					comments.Enable = false;
					ZoomEnable = true;
					HoursEnable = false;
					ReadOnly = true;
				}
			}

			date.TextColor =textColor;
			day.TextColor =textColor;
			hours.TextColor =textColor;

			date.BackgroundColor = bgColor;
			day.BackgroundColor=bgColor;
			hours.BackgroundColor=bgColor;
			internalGrid.BackgroundColor = bgColor;
			comments.BackgroundColor1 = bgColor;
			comments.TextColor = textColor;
			commentsLbl.BackgroundColor = bgColor;
			zoom.BackgroundColor = bgColor;

			// XAlign is set again here to keep the hours right-aligned after the colour changes.
			hours.XAlign = TextAlignment.End;

			date.Text = objPlanningItem.PlanningDay.ToString ();
			// The first three letters of the enum name are used, so DayOfWeek.Wednesday shows as
			// "Wed".
			day.Text = objPlanningItem.PlanningDayOfWeek.ToString ().Substring (0, 3);
			hours.Text=objPlanningItem.Hours.ToString ();

			// When Comments is null, both controls keep whatever text the cell had before.
			if (objPlanningItem.Comments != null) {
				comments.Text = objPlanningItem.Comments;
				commentsLbl.Text = objPlanningItem.Comments;
			}

			// SetPlanningValue subscribes a new hours handler on every call and never removes the
			// old ones. If the method runs more than once on the same cell, one change will trigger
			// several handlers.
			hours.TextChanged += (sender, e) => {
				// The item is flagged for deletion when the entry becomes "0" or blank and the
				// item started with more than zero hours. For example, Hours 4 cleared to "" sets
				// isDelete. "0.0" does not match, and the flag is never reset here.
				if(hours.Text == "0" || string.IsNullOrEmpty(hours.Text.Trim()))
				{
					if (objPlanningItem.Hours > 0)
					{
						objPlanningItem.isDelete = true;
					}
				}
			};
		}
	}
}
