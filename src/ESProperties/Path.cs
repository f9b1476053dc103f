/*
 * Holds the image names the app refers to as compile-time constants in one static class, so
 * screens share a single name per asset. Most values are .png file names; renaming a file means
 * changing its constant here. Because const values are copied into referencing code at compile
 * time, any other assembly that uses them must be rebuilt to see a change.
 */
using System;

namespace ESAnywhere.ESProperties
{
    public static class Path
    {
        public const String edit = "edit.png";

        public const String Employee = "EmpTest.png";

        public const String actionMenu = "ActionMenu.png";

        public const String alert = "AlertIcon.png";

        public const String back = "Back.png";

        public const String background = "BackgroundCorrect.png";

        public const String bullet = "Bullet.png";

        public const String checkboxLogin = "CheckboxLogin.png";

        public const String checkboxLoginUnckec = "CheckboxLoginUnchecked.png";

        /// <summary>
        /// timeCollapse names Collapse.png, a different image from collapse, which names
        /// DropdownCollapseIcon.png.
        /// </summary>
        public const String timeCollapse = "Collapse.png";

        public const String customer = "CustomerIcon.png";

		/// <summary>
		/// favorite and favourite are separate constants for different files, Star.png and
		/// Favorite.png; choose by value, not by spelling.
		/// </summary>
		public const String favorite = "Star.png";

        public const String dashboard = "Dashboard.png";

        public const String collapse = "DropdownCollapseIcon.png";

        public const String expand = "DropdownExpandIcon.png";

        public const String favourite = "Favorite.png";

        public const String favouriteDisable = "FavoriteDisabled.png";

        public const String appIcon = "Icon.png";

        public const String leftArrow = "LeftArrow.png";

        public const String loginLogo = "LoginScreenlogo.png";

        public const String notification = "Notification.png";

        public const String notificationBubble = "NotificationBubble.png";

        public const String password = "Password.png";

        public const String pendingEntries = "PendingEntries.png";

        public const String rightArrow = "RightArrow.png";

        public const String save = "Save.png";

        public const String saveDraft = "SaveDraft.png";

        public const String selection = "SelectionButton.png";

        public const String selectionDisabled = "SelectionButtonDisabled.png";

        public const String selectionFreezed = "Freezed.png";

        public const String splash = "Splash.png";

        public const String submission = "Submission.png";

        public const String timeBreakUpExpand = "TimeBreakUpExpand.png";

        public const String username = "Username.png";

		public const String zoom = "Zoom.png";

        /// <summary>
        /// Unlike the other constants, OpenEye and CloseEye carry no .png extension.
        /// </summary>
        public const String OpenEye = "OpenEye";

        public const String CloseEye = "CloseEye";

        public const String recall = "Recall.png";

        public const String submit = "Submit.png";

		public const String clear = "Clear.png";

        public const String history = "History.png";

        public const String comment = "comment.png";

        public const String usercomment = "usercomment.png";

        public const String applyLeave = "ApplyLeave.png";

        public const String submitLeave = "LeaveSubmit.png";

        public const String cancelLeave = "LeaveCancel.png";

        public const String company = "companies.png";
    }
}
