/*
 * Declares a platform service to show or hide a loading indicator, close the app and report the
 * build number.
 */
using System;
using Xamarin.Forms;

namespace ESAnywhere.Controls
{
    public interface ILoadingService
    {
        void Show(String message="Loading");

        void ShomImage();

        void Hide();

        void CloseApp();

        String GetBuildNumber();
    }
}
