// Part of the stand-in for the phone platform: the device services the app asks for. What a
// phone would show is printed, and what it would keep is kept in files of the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using ESAnywhere.Controls;
using ESAnywhere.Core.Device;
using ESAnywhere.Models;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace ESAnywhere.Host
{
    class LoadingService : ILoadingService
    {
        public void Show(string message = "Loading") => Console.WriteLine("LOADING " + message);

        public void ShomImage() => Console.WriteLine("DONE");

        public void Hide() => Console.WriteLine("LOADED");

        public void CloseApp() => HeadlessHost.Close();

        public string GetBuildNumber() => typeof(App).Assembly.GetName().Version.ToString();
    }

    class NetworkConnection : INetworkConnection
    {
        public bool IsConnected { get; private set; }

        public void CheckNetworkConnection()
        {
            IsConnected = CrossConnectivity.Current.IsConnected;
        }
    }

    /// <summary>
    /// The remembered login, kept as JSON in preferences.json of the data folder.
    /// </summary>
    class SharedPreference : ISharedPreference
    {
        class Stored
        {
            public string UserName, Password, Remember, CompanyID, RememberedUser;
            public Authentication Authentication;
        }

        static string FilePath => Path.Combine(HeadlessHost.DataFolder, "preferences.json");

        static Stored Load() => File.Exists(FilePath) ? JsonConvert.DeserializeObject<Stored>(File.ReadAllText(FilePath)) : new Stored();

        static void Save(Action<Stored> change)
        {
            var stored = Load();
            change(stored);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(stored));
        }

        public void SetPreference(string UserName, string Password, string rem, int compID)
        {
            Save(s => { s.UserName = UserName; s.Password = Password; s.Remember = rem; s.CompanyID = compID.ToString(); });
        }

        public string[] GetPreference()
        {
            var s = Load();
            return new[] { s.UserName, s.Password, s.Remember, s.CompanyID };
        }

        public void SetUserName(string UserName) => Save(s => s.RememberedUser = UserName);

        public string GetUserName() => Load().RememberedUser;

        public void SetLogInDetails(Authentication authenticate) => Save(s => s.Authentication = authenticate);

        public Authentication GetLogInDetails() => Load().Authentication;
    }

    class CircleImageFiles : ICircleImage
    {
        public string GetResourcePath(string fileName) => Path.Combine(HeadlessHost.DataFolder, fileName);

        public void WriteAllBytes(string path, byte[] bytes) => File.WriteAllBytes(path, bytes);

        public byte[] ReadAllBytes(string path) => File.ReadAllBytes(path);
    }

    /// <summary>
    /// A phone with a 1080 by 1920 pixel screen at three pixels a unit: 360 by 640 units.
    /// </summary>
    public class Phone : IDevice, IDisplay
    {
        public static readonly Phone Screen = new Phone();

        public IDisplay Display => this;

        public string Name => "Headless Phone";

        public int Width => 1080;

        public int Height => 1920;

        public double Scale => 3;
    }
}
