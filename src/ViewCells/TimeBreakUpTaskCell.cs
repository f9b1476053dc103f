/*
 * Builds one task row from a ResultDetails: customer, activity, project and task names on the
 * left, and hours with an edit icon on the right. Everything is fixed at construction. Tapping the
 * right-hand block checks App.Locator.TimeBreakUp.GetButtonStatus(). Depending on the status it
 * either shows an alert or sends an "Edit" message carrying the same ResultDetails object.
 */
using System;
using Xamarin.Forms;
using static ESAnywhere.Consumer.WeeksDataRetrieve;
using GalaSoft.MvvmLight.Messaging;

namespace ESAnywhere.ViewCells
{
	public class TimeBreakUpTaskCell : ViewCell
	{
		public bool showComments{get;set;}

		public TimeBreakUpTaskCell (ResultDetails result)
		{		
			Image imgBullet=new Image(){Source="Bullet.png",HeightRequest=10,WidthRequest=10};

			Label lblClient=new Label(){ Text=result.CustomerName,HeightRequest=20,
				TextColor=Color.FromHex("#6e3d3d"),FontSize=12,VerticalTextAlignment=TextAlignment.Center};

			Label lblActivity=new Label(){ Text=result.ActivityName,HeightRequest=20,
				TextColor=Color.FromHex("#6f6f6f"),FontSize=12,VerticalTextAlignment=TextAlignment.Center};

			Label lblProject=new Label(){ Text=result.ProjectName,HeightRequest=20,
				TextColor=Color.FromHex("#6f6f6f"),FontSize=12,VerticalTextAlignment=TextAlignment.Center};

			Label lblTask=new Label(){ Text=result.TaskName,HeightRequest=20,
				TextColor=Color.FromHex("#62a564"),FontSize=12,VerticalTextAlignment=TextAlignment.Center};

			// Task names longer than 30 characters are cut to 30 and given "...". For example, a
			// 35-character name is shown as 33 characters.
			if (result.TaskName.Length > 30) 
				lblTask.Text = lblTask.Text.Substring (0, 30) + "...";

			StackLayout headerLayout=new StackLayout(){Padding=0};
			headerLayout.Children.Add (imgBullet);
			headerLayout.Children.Add (lblClient);
			headerLayout.Orientation = StackOrientation.Horizontal;

			// The fixed width of 350 for the text block leaves the rest of the row to the edit
			// block.
			StackLayout mainLayout=new StackLayout(){Padding=new Thickness(15,0,0,0)};
			mainLayout.Children.Add (headerLayout);
			mainLayout.Children.Add (lblActivity);
			mainLayout.Children.Add (lblProject);
			mainLayout.Children.Add (lblTask);
			mainLayout.WidthRequest = 350;
			mainLayout.BackgroundColor = Color.White;


			// TaskHours is shown as is, followed by " hrs".
			Label time = new Label () { Text=result.TaskHours+" hrs",WidthRequest=50,
				TextColor=Color.FromHex("#6e3d3d"),FontSize=12,VerticalTextAlignment=TextAlignment.Center,VerticalOptions=LayoutOptions.FillAndExpand };

			Image edit = new Image () {
				WidthRequest=30,
				HeightRequest=30,
				VerticalOptions=LayoutOptions.CenterAndExpand,
				Source="edit.png",
			};

			StackLayout editLayout=new StackLayout(){Padding=new Thickness(15,0,15,0),VerticalOptions=LayoutOptions.FillAndExpand,BackgroundColor=Color.FromHex("#f9f9f9")};
			editLayout.Children.Add (time);
			editLayout.Children.Add (edit);

			StackLayout allLayout=new StackLayout(){Spacing=0, Orientation=StackOrientation.Horizontal, Padding=new Thickness(0,0.5,0,0)};
			allLayout.Children.Add (mainLayout);
			allLayout.Children.Add (editLayout);

			View = allLayout;

			TapGestureRecognizer tap = new TapGestureRecognizer ();
			// The recognizer sits on the whole edit block, so tapping either the hours label or
			// the icon starts the edit flow.
			editLayout.GestureRecognizers.Add (tap);

			tap.Tapped += async (sender, e) => {
				
				// The status is read at tap time, so a freeze that happens after the row was built
				// still blocks editing.
				var status=App.Locator.TimeBreakUp.GetButtonStatus();
				
				// Status 5 or 2 means the timesheet is frozen. Editing is refused, and
				// showComments is not set.
				if(status==5 || status==2)
				{
					await App.Locator.Leaves.dialogs.AlertAsync("Sorry,timesheet is freezed","Message","OK");
					return;
				}

				// Each tap sends "Edit", also one made after the popup was closed without a
				// change.
				showComments = true;

				if (showComments)
					Xamarin.Forms.MessagingCenter.Send<TimeBreakUpTaskCell,ResultDetails> (this, "Edit",result);

			};
		}
    }
}
