/*
 * Stand-in for the outside licensing library (namespaces Licensing and ClientLicensing), which no
 * package registry serves. It never grants a licence: every check answers no, and a request to
 * register is refused through the Failed event. Only the settings store does real work.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Licensing
{
    public enum LicenseScope
    {
        CurrentUser
    }

    public sealed class LicenseInfo
    {
        public DateTime? ExpirationDate;
        public string CustomerEmail;
    }

    public sealed class Verification
    {
        public event Action<string> Failed;
        public event Action<LicenseInfo> FailedAsTrialExpired;

        public Verification(string companyCode, LicenseScope scope)
        {
        }

        /// <summary>
        /// No licence is held, so no feature is ever licensed.
        /// </summary>
        public bool IsLicensed(string[] features)
        {
            return false;
        }

        internal void Register()
        {
            if (Failed != null)
                Failed("No licence could be registered: this build has no licensing service.");
        }
    }

    /// <summary>
    /// Keeps the settings of the current user under the company code in the registry.
    /// </summary>
    public sealed class SettingsPersistence
    {
        private readonly string keyPath;

        public SettingsPersistence(string companyCode)
        {
            keyPath = @"Software\" + companyCode;
        }

        public T GetValue<T>(string key)
        {
            using (RegistryKey store = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                return (T)Convert.ChangeType(store.GetValue(key), typeof(T));
            }
        }

        public void SetSetting(string key, string value)
        {
            using (RegistryKey store = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                store.SetValue(key, value);
            }
        }
    }

    public sealed class LicenseButtonAndDetailsView : StackPanel
    {
        public Verification Verification { get; set; }

        public LicenseButtonAndDetailsView()
        {
            Button register = new Button() { Content = "Register", HorizontalAlignment = HorizontalAlignment.Left };
            register.Click += (sender, e) => Verification.Register();
            Children.Add(new TextBlock() { Text = "No licence is registered." });
            Children.Add(register);
        }
    }
}

namespace ClientLicensing
{
    public sealed class LicenseWindow : Window
    {
        public LicenseWindow(string licensedText, string unlicensedText, Licensing.Verification verification)
        {
            Title = "Licence";
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new TextBlock() { Text = unlicensedText, Margin = new Thickness(20) };
        }
    }
}
