using quareTo.Classes.Rest.DataTransferObjects;
using quareTo.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace quareTo.Views
{
    public partial class SingleInstitution : ContentPage
    {
        readonly Institution _institution;

        /// <summary>
        /// Looked up from the running App on every access rather than stored.
        /// </summary>
        AppViewModel appViewModel => (Application.Current as App).AppViewModel;

        public SingleInstitution(Institution institution, IEnumerable<Institution> allInstitutions)
        {
            InitializeComponent();
            _institution = institution;

            // Built once from the institution passed in, so later changes to that object are not
            // shown.
            webViewInst.Source = new HtmlWebViewSource
            {
                Html = InstitutionToHtml(_institution)
            };
        }

        void Handle_Navigated(object sender, WebNavigatedEventArgs e)
        {
        }

        void Handle_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // The comparison is case-insensitive. Tel links and website links generated by
            // InstitutionToHtml fail this test, so they are cancelled here and opened outside the
            // page.
            if (!e.Url.StartsWith("file://", StringComparison.CurrentCultureIgnoreCase))
            {
                e.Cancel = true;
                Device.OpenUri(new Uri(e.Url));
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (webViewInst.CanGoBack)
            {
                webViewInst.GoBack();
                return true;
            }

            if (Navigation.NavigationStack.Count > 1)
            {
                Navigation.PopAsync();
                return true;
            }

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Each field is appended only when it is not null or whitespace, in a fixed order: name,
        /// logo, address, city, phone, e-mail, website, description. For example, an institution
        /// with name "A" and tel "123" yields an h2 for "A" followed by a paragraph linking to
        /// tel:123. Field values are inserted into the markup as they are.
        /// </summary>
        static string InstitutionToHtml(Institution institution)
        {
            var stringHtml = "<div style='font-family: Helvetica, Arial, sans-serif !important;'><div>";
            var institutionName = institution.InstitutionName;
            var institutionLogoPath = institution.InstitutionLogoPath;
            var institutionDescription = institution.InstitutionDescription;
            var address = institution.Address;
            var city = institution.CityName;
            var url = institution.WebsiteUrl;
            var email = institution.Email;
            var tel = institution.Tel;

            if (!string.IsNullOrWhiteSpace(institutionName))
            {
                stringHtml += $"<h2 style='text-align:center;font-size:2.2em;padding-top:10px;'>{institutionName}</h2>";
            }
            if (!string.IsNullOrWhiteSpace(institutionLogoPath))
            {
                stringHtml += $"<img src='{institutionLogoPath}' style='width:50%; display: block; margin: 0 auto; padding: 0;' />";
            }
            if (!string.IsNullOrWhiteSpace(address))
            {
                stringHtml += $"<p style='font-size: 1.6em; padding: 0 20px;'><span style='font-weight: bold;'>Adresa: </span> {address}</p>";
            }
            if (!string.IsNullOrWhiteSpace(city))
            {
                stringHtml += $"<p style='font-size: 1.6em; padding: 0 20px;'><span style='font-weight: bold;'>Qyteti: </span> {city}</p>";
            }
            if (!string.IsNullOrWhiteSpace(tel))
            {
                stringHtml += $"<p style='font-size: 1.6em; padding: 0 20px;' ><span style='font-weight: bold;'>Tel: </span><a href='tel:{tel}'>{tel}</a></p>";
            }
            if (!string.IsNullOrWhiteSpace(email))
            {
                stringHtml += $"<p style='font-size: 1.6em; padding: 0 20px;'><span style='font-weight: bold;'>E-mail: </span> {email}</p>";
            }
            if (!string.IsNullOrWhiteSpace(url))
            {
                stringHtml += $"<p style='font-size: 1.6em; padding: 0 20px;' ><span style='font-weight: bold;'>Adresa Web: </span><a href={url}>{url}</a></p>";
            }
            if (!string.IsNullOrWhiteSpace(institutionDescription))
            {
                stringHtml += $"<p style='font-size: 1.6em; padding: 0 20px;'>{institutionDescription}</p>";
            }

            // Closes the two divs opened at the start of the string.
            stringHtml += "</div></div>";
            return stringHtml;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Forces a full collection each time the page leaves the screen, including when
            // another page is pushed on top of it.
            GC.Collect();
        }

    }
}
