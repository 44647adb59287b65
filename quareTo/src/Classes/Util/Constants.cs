/*
 * Holds the app's runtime configuration as static, settable properties and fills them from
 * server-supplied name/value parameters. LoadFromApplicationSettings walks the parameter list
 * once. One switch copies each value into its property, turning the two flags into bools and the
 * count and popup scales into numbers. Three more switches copy attr1, attr2 and attr5 for the
 * page-link names, and names no switch knows are ignored. Until a parameter is loaded, its
 * property holds the initializer default declared after the loader, or else null, 0 or false.
 * UpdateManager and VersionCheckUtils read the version and publish-date values set here.
 */
using System;
using System.Linq;
using quareTo.Classes.Rest.DataTransferObjects;

namespace quareTo.Classes.Util
{
    /// <summary>
    /// Every member is static and shared by the whole process. The loader updates properties one at
    /// a time in list order with no locking, so a reader sees each new value as soon as its
    /// parameter is processed.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Copied verbatim from the parameter of the same name, like most string properties here;
        /// null until a load supplies it.
        /// </summary>
        public static string WEB_MOBILE_BASE_LINKS { get; set; }
        /// <summary>
        /// Stays 0 until a NUM_OF_MOST_USED_SERVICES_TO_SHOW parameter arrives; the loader's
        /// fallback of 15 applies only when that parameter is present but does not parse.
        /// </summary>
        public static int NUM_OF_MOST_USED_SERVICES_TO_SHOW { get; set; }
        /// <summary>
        /// Each MY_SPACE_*_PAGE property here also has ATTR1, ATTR2 and ATTR5 companions below,
        /// filled from the same parameter.
        /// </summary>
        public static string MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE { get; set; }
        /// <summary>
        /// Keeps the BUSSINESS spelling in both the property and the parameter name it is loaded
        /// from.
        /// </summary>
        public static string MY_SPACE_REGISTER_BUSSINESS_PAGE { get; set; }
        public static string MY_SPACE_MY_MESSAGES_PAGE { get; set; }
        public static string MY_SPACE_HELP_PAGE { get; set; }
        public static string MY_SPACE_OSHEE_PAYMENTS_PAGE { get; set; }
        public static string MY_SPACE_PAYMENTS_PAGE { get; set; }
        public static string MY_SPACE_MYDOCUMENTS_PAGE { get; set; }
        /// <summary>
        /// Registration and profile URLs are stored verbatim and have no default, so each is null
        /// until its parameter arrives.
        /// </summary>
        public static string INDIVIDUAL_REGISTRATION_URL { get; set; }
        public static string INDIVIDUAL_REGISTRATION_SUCCESS_URL { get; set; }
        public static string BUSINESS_REGISTRATION_URL { get; set; }
        public static string BUSINESS_REGISTRATION_SUCCESS_URL { get; set; }
        public static string UPDATE_PROFILE_URL { get; set; }
        public static string CHANGE_USER_PROFILE_PAGE { get; set; }
        /// <summary>
        /// Read by UpdateManager.HasUpdate as the store version to compare with the installed build
        /// number.
        /// </summary>
        public static string APP_LATEST_VERSION { get; set; }
        public static string APP_UPDATE_AVAILABLE_MSG { get; set; }
        public static string APP_UPDATE_AVAILABLE_MSG_TITLE { get; set; }
        /// <summary>
        /// Filled from the STORE_VERSION_NUMBER parameter; no parameter named APP_VERSION_NUMBER is
        /// read.
        /// </summary>
        public static string APP_VERSION_NUMBER { get; set; }
        /// <summary>
        /// Its UTF-8 bytes, hashed with SHA-256, become the AES key in VersionCheckUtils, so any
        /// change to this text changes every token VersionCheck returns.
        /// </summary>
        public static string APP_PUBLISH_DATE { get; set; }
        /// <summary>
        /// Turned into a Uri and opened by UpdateManager.NotifyUpdateAsync when the user accepts
        /// the update prompt.
        /// </summary>
        public static string APP_UPDATE_LINK { get; set; }
        public static string APP_UPDATE_AVAILABLE_UPDATE_BTN { get; set; }
        public static string APP_UPDATE_AVAILABLE_CANCEL_BTN { get; set; }
        /// <summary>
        /// Set from POPUP_SOURCE_URL with no default, unlike the POPUP_* scale properties and
        /// SHOW_POPUP_IN_APP_HOMEPAGE, which start with initializer values.
        /// </summary>
        public static string POPUP_SOURCE_URL { get; set; }
        /// <summary>
        /// Taking from services
        /// </summary>
        public static string MY_APPLICATION_LIST_PAGE { get; set; }
        /// <summary>
        /// The three spare slots are filled from parameters named MY_SPACE_SPARE_1, _2 and _3,
        /// without the _PAGE suffix.
        /// </summary>
        public static string MY_SPACE_SPARE_1_PAGE { get; set; }
        public static string MY_SPACE_SPARE_2_PAGE { get; set; }
        public static string MY_SPACE_SPARE_3_PAGE { get; set; }
        /// <summary>
        /// Filled from the parameter spelled RESET_PASS_PAGE_TILE, whose name differs from this
        /// property's.
        /// </summary>
        public static string RESET_PASSWORD_PAGE_TITLE { get; set; }
        /// <summary>
        /// Filled from the 2FA_AUTH_ENABLED parameter and false until then.
        /// </summary>
        public static bool TWO_FACTOR_AUTH_ENABLED { get; set; }
        /// <summary>
        /// The three two-factor page properties are plain strings with no default; setting the flag
        /// does not fill them.
        /// </summary>
        public static string TWO_FACTOR_AUTH_VALIDATION_PAGE { get; set; }
        public static string TWO_FACTOR_AUTH_SUCCESS_PAGE { get; set; }
        public static string TWO_FACTOR_AUTH_REJECT_PAGE { get; set; }
        /// <summary>
        /// Support-assistant strings are copied verbatim and stay null until loaded.
        /// </summary>
        public static string SUPPORT_ASSISTANT_PAGE_URL { get; set; }
        public static string SUPPORT_ASSISTANT_LABEL { get; set; }
        /// <summary>
        /// True only when the parameter value is exactly "Y"; "y", "Yes" or null all give false.
        /// </summary>
        public static bool SUPPORT_ASSISTANT_ENABLED { get; set; }
        public static string SUPPORT_ASSISTANT_TITLE { get; set; }
        public static string SUPPORT_ASSISTANT_TAB_TITLE { get; set; }
        /// <summary>
        /// Kept as the raw string; unlike SUPPORT_ASSISTANT_ENABLED, the loader does not turn it
        /// into a bool.
        /// </summary>
        public static string SUPPORT_ASSISTANT_SHOW_POPUP { get; set; }
        public static string SUPPORT_AVATAR_PAGE_URL { get; set; }

        /// <summary>
        /// Each ATTR1 property holds attr1 of the parameter that set its matching _PAGE property;
        /// the spare slots pair with MY_SPACE_SPARE_1 to _3.
        /// </summary>
        public static string MY_SPACE_SPARE_1_ATTR1 { get; set; }
        public static string MY_SPACE_SPARE_2_ATTR1 { get; set; }
        public static string MY_SPACE_SPARE_3_ATTR1 { get; set; }
        public static string MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE_ATTR1 { get; set; }
        public static string MY_SPACE_REGISTER_BUSSINESS_PAGE_ATTR1 { get; set; }
        public static string MY_SPACE_MY_MESSAGES_PAGE_ATTR1 { get; set; }
        public static string MY_SPACE_HELP_PAGE_ATTR1 { get; set; }
        public static string MY_SPACE_OSHEE_PAYMENTS_PAGE_ATTR1 { get; set; }
        public static string MY_SPACE_PAYMENTS_PAGE_ATTR1 { get; set; }
        public static string MY_SPACE_MYDOCUMENTS_PAGE_ATTR1 { get; set; }
        public static string MY_APPLICATION_LIST_PAGE_ATTR1 { get; set; }


        /// <summary>
        /// ATTR2 properties follow the same pairing as ATTR1 but take the parameter's attr2.
        /// </summary>
        public static string MY_SPACE_SPARE_1_ATTR2 { get; set; }
        public static string MY_SPACE_SPARE_2_ATTR2 { get; set; }
        public static string MY_SPACE_SPARE_3_ATTR2 { get; set; }
        public static string MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE_ATTR2 { get; set; }
        public static string MY_SPACE_REGISTER_BUSSINESS_PAGE_ATTR2 { get; set; }
        public static string MY_SPACE_MY_MESSAGES_PAGE_ATTR2 { get; set; }
        public static string MY_SPACE_HELP_PAGE_ATTR2 { get; set; }
        public static string MY_SPACE_OSHEE_PAYMENTS_PAGE_ATTR2 { get; set; }
        public static string MY_SPACE_PAYMENTS_PAGE_ATTR2 { get; set; }
        public static string MY_SPACE_MYDOCUMENTS_PAGE_ATTR2 { get; set; }
        public static string MY_APPLICATION_LIST_PAGE_ATTR2 { get; set; }

        /// <summary>
        /// ATTR5 properties take attr5. Only attr1, attr2 and attr5 are copied, and no ATTR3 or
        /// ATTR4 properties exist in this class.
        /// </summary>
        public static string MY_SPACE_SPARE_1_ATTR5 { get; set; }
        public static string MY_SPACE_SPARE_2_ATTR5 { get; set; }
        public static string MY_SPACE_SPARE_3_ATTR5 { get; set; }
        public static string MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE_ATTR5 { get; set; }
        public static string MY_SPACE_REGISTER_BUSSINESS_PAGE_ATTR5 { get; set; }
        public static string MY_SPACE_MY_MESSAGES_PAGE_ATTR5 { get; set; }
        public static string MY_SPACE_HELP_PAGE_ATTR5 { get; set; }
        public static string MY_SPACE_OSHEE_PAYMENTS_PAGE_ATTR5 { get; set; }
        public static string MY_SPACE_PAYMENTS_PAGE_ATTR5 { get; set; }
        public static string MY_SPACE_MYDOCUMENTS_PAGE_ATTR5 { get; set; }
        public static string MY_APPLICATION_LIST_PAGE_ATTR5 { get; set; }

        /// <summary>
        /// Applies parameters in list order, so when a name appears twice the later entry wins.
        /// Nothing is cleared first: a property whose parameter is absent from this call keeps
        /// whatever an earlier call or its initializer gave it.
        /// </summary>
        public static void LoadFromApplicationSettings(ApplicationSettings settings)
        {
            // A null settings object or a null Parameters list becomes an empty sequence, so the
            // call changes nothing instead of throwing.
            var parameters = settings?.Parameters ??Enumerable.Empty<Parameter>();
            foreach (Parameter parameter in parameters)
            {
                // s goes straight into the string properties, so a parameter with a null value
                // sets its property to null, even one that had an initializer default.
                string s = parameter.ParameterValue;
                switch (parameter.ParameterName)
                {
                    // The flag is true only for "Y" under C#'s ordinal, case-sensitive string
                    // equality. Any other value, including null, turns it off, so a later "N"
                    // disables a flag an earlier entry enabled.
                    case "2FA_AUTH_ENABLED":
                        TWO_FACTOR_AUTH_ENABLED = s == "Y";
                        break;
                    case "TWO_FACTOR_AUTH_VALIDATION_PAGE":
                        TWO_FACTOR_AUTH_VALIDATION_PAGE = s;
                        break;
                    case "TWO_FACTOR_AUTH_SUCCESS_PAGE":
                        TWO_FACTOR_AUTH_SUCCESS_PAGE = s;
                        break;
                    case "TWO_FACTOR_AUTH_REJECT_PAGE":
                        TWO_FACTOR_AUTH_REJECT_PAGE = s;
                        break;
                    // The get-prefixed targets from here on begin with the defaults declared after
                    // this method, so a parameter is needed only to override them.
                    case "USEFULL_INFO_URL":
                        getUseFullInfoUrl = s;
                        break;
                    case "TERM_OF_USE_URL":
                        getTermOfUseUrl = s;
                        break;
                    case "PRIVACY_POLICIES_URL":
                        getPrivacyPoliciesUrl = s;
                        break;
                    case "MY_SPACE_URL":
                        getMySpaceUrl = s;
                        break;
                    case "ALBANIA_MAIN_PAGE_URL":
                        getAlbaniaMainPageUrl = s;
                        break;
                    case "SERVICE_CATALOG_URL":
                        getServiceCatalogUrl = s;
                        break;
                    case "SERVICE_URL_REQUIRES_LOGIN":
                        getServiceUrlRequiresLogin = s;
                        break;
                    // The case label is spelled SERVICE_URL_REDIRECTON_ERROR and matching is
                    // exact, so a parameter spelled any other way is ignored.
                    case "SERVICE_URL_REDIRECTON_ERROR":
                        getServiceUrlRedirectOnError = s;
                        break;
                    case "REDIRECT_TO_EXTERNAL_URL":
                        getRedirectToExternalUrl = s;
                        break;
                    case "SERVICE_URL_DOWNLOAD_PATTERN":
                        getServiceUrlDownloadPattern = s;
                        break;
                    case "FORMS_SERVER_DOWNLOAD_PATTERN":
                        getFormsServerDownloadPattern = s;
                        break;
                    case "FORMS_SERVER_PRINT_PATTERN":
                        getFormsServerPrintPattern = s;
                        break;
                    // Page-link names are matched here for their value and again in each attribute
                    // switch below. Adding a page means adding a case to all four switches, plus
                    // its properties.
                    case "MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE":
                        MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE = s;
                        break;
                    case "MY_SPACE_REGISTER_BUSSINESS_PAGE":
                        MY_SPACE_REGISTER_BUSSINESS_PAGE = s;
                        break;
                    case "MY_SPACE_MY_MESSAGES_PAGE":
                        MY_SPACE_MY_MESSAGES_PAGE = s;
                        break;
                    case "MY_APPLICATION_LIST_PAGE":
                        MY_APPLICATION_LIST_PAGE = s;
                        break;
                    case "MY_SPACE_HELP_PAGE":
                        MY_SPACE_HELP_PAGE = s;
                        break;
                    case "MY_SPACE_OSHEE_PAYMENTS_PAGE":
                        MY_SPACE_OSHEE_PAYMENTS_PAGE = s;
                        break;
                    case "MY_SPACE_PAYMENTS_PAGE":
                        MY_SPACE_PAYMENTS_PAGE = s;
                        break;
                    case "MY_SPACE_MYDOCUMENTS_PAGE":
                        MY_SPACE_MYDOCUMENTS_PAGE = s;
                        break;
                    case "MY_SPACE_SPARE_1":
                        MY_SPACE_SPARE_1_PAGE = s;
                        break;
                    case "MY_SPACE_SPARE_2":
                        MY_SPACE_SPARE_2_PAGE = s;
                        break;
                    case "MY_SPACE_SPARE_3":
                        MY_SPACE_SPARE_3_PAGE = s;
                        break;
                    case "WEB_MOBILE_BASE_LINKS":
                        WEB_MOBILE_BASE_LINKS = s;
                        break;
                    case "INDIVIDUAL_REGISTRATION_URL":
                        INDIVIDUAL_REGISTRATION_URL = s;
                        break;
                    case "INDIVIDUAL_REGISTRATION_SUCCESS_URL":
                        INDIVIDUAL_REGISTRATION_SUCCESS_URL = s;
                        break;
                    case "BUSINESS_REGISTRATION_URL":
                        BUSINESS_REGISTRATION_URL = s;
                        break;
                    case "BUSINESS_REGISTRATION_SUCCESS_URL":
                        BUSINESS_REGISTRATION_SUCCESS_URL = s;
                        break;
                    case "UPDATE_PROFILE_URL":
                        UPDATE_PROFILE_URL = s;
                        break;
                    case "NUM_OF_MOST_USED_SERVICES_TO_SHOW":
                        // Parsed with invariant culture, with surrounding whitespace and a leading
                        // sign allowed but no thousands separator. " 20 " gives 20 and "-3" gives
                        // -3, while "1,000", "abc" or null fail and give 15. Negative results are
                        // stored as is.
                        NUM_OF_MOST_USED_SERVICES_TO_SHOW = int.TryParse(s, global::System.Globalization.NumberStyles.AllowLeadingWhite | global::System.Globalization.NumberStyles.AllowTrailingWhite | global::System.Globalization.NumberStyles.AllowLeadingSign, global::System.Globalization.CultureInfo.InvariantCulture,
                            out int count)
                            ? count
                            : 15;
                        break;
                    // The update prompt's title, message, button labels and link set in the cases
                    // below are all read by UpdateManager.NotifyUpdateAsync.
                    case "APP_LATEST_VERSION":
                        APP_LATEST_VERSION = s;
                        break;
                    case "APP_UPDATE_AVAILABLE_MSG":
                        APP_UPDATE_AVAILABLE_MSG = s;
                        break;
                    case "APP_UPDATE_AVAILABLE_MSG_TITLE":
                        APP_UPDATE_AVAILABLE_MSG_TITLE = s;
                        break;
                    case "APP_UPDATE_LINK":
                        APP_UPDATE_LINK = s;
                        break;
                    case "STORE_VERSION_NUMBER":
                        APP_VERSION_NUMBER = s;
                        break;
                    case "APP_PUBLISH_DATE":
                        APP_PUBLISH_DATE = s;
                        break;
                    case "APP_UPDATE_AVAILABLE_UPDATE_BTN":
                        APP_UPDATE_AVAILABLE_UPDATE_BTN = s;
                        break;
                    case "APP_UPDATE_AVAILABLE_CANCEL_BTN":
                        APP_UPDATE_AVAILABLE_CANCEL_BTN = s;
                        break;
                    case "CHANGE_USER_PROFILE_PAGE":
                        CHANGE_USER_PROFILE_PAGE = s;
                        break;
                    case "REDIRECT_TO_SERVICE":
                        getRedirectToService = s;
                        break;
                    // Stays a raw string whose initializer default is "N"; it is not converted to
                    // bool like the two flags above.
                    case "SHOW_POPUP_IN_APP_HOMEPAGE":
                        SHOW_POPUP_IN_APP_HOMEPAGE = s;
                        break;
                    case "POPUP_SOURCE_URL":
                        POPUP_SOURCE_URL = s;
                        break;
                    case "POPUP_WIDTH_SCALE":
                        // NumberStyles.Float already includes the whitespace and sign flags.
                        // Invariant culture makes '.' the only decimal separator, so "0.5" gives
                        // 0.5 and "1e-1" gives 0.1, while "0,5" or null fail and give 0.8.
                        POPUP_WIDTH_SCALE = double.TryParse(s, global::System.Globalization.NumberStyles.AllowLeadingWhite | global::System.Globalization.NumberStyles.AllowTrailingWhite | global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture,
                            out double widthScale)
                            ? widthScale
                            : 0.8;
                        break;
                    case "POPUP_HEIGHT_SCALE":
                        // Parsed like the width scale, with a fallback of 0.36. Neither scale is
                        // range-checked, so "2" or "-1" is stored unchanged.
                        POPUP_HEIGHT_SCALE = double.TryParse(s, global::System.Globalization.NumberStyles.AllowLeadingWhite | global::System.Globalization.NumberStyles.AllowTrailingWhite | global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture,
                            out double heightScale)
                            ? heightScale
                            : 0.36;
                        break;
                    case "REGISTER_SUCCESS_TITLE":
                        REGISTER_SUCCESS_TITLE = s;
                        break;
                    case "REGISTER_SUCCESS_MSG":
                        REGISTER_SUCCESS_MSG = s;
                        break;
                    case "RESET_PASS_PAGE_TILE":
                        RESET_PASSWORD_PAGE_TITLE = s;
                        break;
                    case "SUPPORT_ASSISTANT_ENABLED":
                        SUPPORT_ASSISTANT_ENABLED = s == "Y";
                        break;
                    case "SUPPORT_ASSISTANT_PAGE_URL":
                        SUPPORT_ASSISTANT_PAGE_URL = s;
                        break;
                    case "SUPPORT_ASSISTANT_LABEL":
                        SUPPORT_ASSISTANT_LABEL = s;
                        break;
                    case "SUPPORT_ASSISTANT_TITLE":
                        SUPPORT_ASSISTANT_TITLE = s;
                        break;
                    case "SUPPORT_ASSISTANT_TAB_TITLE":
                        SUPPORT_ASSISTANT_TAB_TITLE = s;
                        break;
                    case "SUPPORT_ASSISTANT_SHOW_POPUP":
                        SUPPORT_ASSISTANT_SHOW_POPUP = s;
                        break;
                    case "SUPPORT_AVATAR_PAGE_URL":
                        SUPPORT_AVATAR_PAGE_URL = s;
                        break;
                    // Unrecognised names fall through here; the three attribute switches below
                    // still run for every parameter.
                    default:
                        break;
                }

                // attr1 is stored only for the page names listed below; for any other name it is
                // discarded.
                switch (parameter.ParameterName)
                {
                    case "MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE":
                        MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE_ATTR1 = parameter.attr1;
                        break;
                    case "MY_SPACE_REGISTER_BUSSINESS_PAGE":
                        MY_SPACE_REGISTER_BUSSINESS_PAGE_ATTR1 = parameter.attr1;
                        break;
                    case "MY_SPACE_MY_MESSAGES_PAGE":
                        MY_SPACE_MY_MESSAGES_PAGE_ATTR1 = parameter.attr1;
                        break;
                    case "MY_APPLICATION_LIST_PAGE":
                        MY_APPLICATION_LIST_PAGE_ATTR1 = parameter.attr1;
                        break;
                    case "MY_SPACE_HELP_PAGE":
                        MY_SPACE_HELP_PAGE_ATTR1 = parameter.attr1;
                        break;
                    case "MY_SPACE_OSHEE_PAYMENTS_PAGE":
                        MY_SPACE_OSHEE_PAYMENTS_PAGE_ATTR1 = parameter.attr1;
                        break;
                    case "MY_SPACE_PAYMENTS_PAGE":
                        MY_SPACE_PAYMENTS_PAGE_ATTR1 = parameter.attr1;
                        break;
                    case "MY_SPACE_MYDOCUMENTS_PAGE":
                        MY_SPACE_MYDOCUMENTS_PAGE_ATTR1 = parameter.attr1;
                        break;
                    case "MY_SPACE_SPARE_1":
                        MY_SPACE_SPARE_1_ATTR1 = parameter.attr1;
                        break;
                    case "MY_SPACE_SPARE_2":
                        MY_SPACE_SPARE_2_ATTR1 = parameter.attr1;
                        break;
                    case "MY_SPACE_SPARE_3":
                        MY_SPACE_SPARE_3_ATTR1 = parameter.attr1;
                        break;
                    default:
                        break;
                }
                // attr2 for the same eleven page names; as with attr1, it is copied even when
                // null, replacing any earlier value.
                switch (parameter.ParameterName)
                {
                    case "MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE":
                        MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE_ATTR2 = parameter.attr2;
                        break;
                    case "MY_SPACE_REGISTER_BUSSINESS_PAGE":
                        MY_SPACE_REGISTER_BUSSINESS_PAGE_ATTR2 = parameter.attr2;
                        break;
                    case "MY_SPACE_MY_MESSAGES_PAGE":
                        MY_SPACE_MY_MESSAGES_PAGE_ATTR2 = parameter.attr2;
                        break;
                    case "MY_APPLICATION_LIST_PAGE":
                        MY_APPLICATION_LIST_PAGE_ATTR2 = parameter.attr2;
                        break;
                    case "MY_SPACE_HELP_PAGE":
                        MY_SPACE_HELP_PAGE_ATTR2 = parameter.attr2;
                        break;
                    case "MY_SPACE_OSHEE_PAYMENTS_PAGE":
                        MY_SPACE_OSHEE_PAYMENTS_PAGE_ATTR2 = parameter.attr2;
                        break;
                    case "MY_SPACE_PAYMENTS_PAGE":
                        MY_SPACE_PAYMENTS_PAGE_ATTR2 = parameter.attr2;
                        break;
                    case "MY_SPACE_MYDOCUMENTS_PAGE":
                        MY_SPACE_MYDOCUMENTS_PAGE_ATTR2 = parameter.attr2;
                        break;
                    case "MY_SPACE_SPARE_1":
                        MY_SPACE_SPARE_1_ATTR2 = parameter.attr2;
                        break;
                    case "MY_SPACE_SPARE_2":
                        MY_SPACE_SPARE_2_ATTR2 = parameter.attr2;
                        break;
                    case "MY_SPACE_SPARE_3":
                        MY_SPACE_SPARE_3_ATTR2 = parameter.attr2;
                        break;
                    default:
                        break;
                }
                // attr5 for the same eleven names. All four switches test the same name, so one
                // page parameter sets its _PAGE property and its three attribute properties in a
                // single pass.
                switch (parameter.ParameterName)
                {
                    case "MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE":
                        MY_SPACE_CHANGE_PERSONAL_DETAIL_PAGE_ATTR5 = parameter.attr5;
                        break;
                    case "MY_SPACE_REGISTER_BUSSINESS_PAGE":
                        MY_SPACE_REGISTER_BUSSINESS_PAGE_ATTR5 = parameter.attr5;
                        break;
                    case "MY_SPACE_MY_MESSAGES_PAGE":
                        MY_SPACE_MY_MESSAGES_PAGE_ATTR5 = parameter.attr5;
                        break;
                    case "MY_APPLICATION_LIST_PAGE":
                        MY_APPLICATION_LIST_PAGE_ATTR5 = parameter.attr5;
                        break;
                    case "MY_SPACE_HELP_PAGE":
                        MY_SPACE_HELP_PAGE_ATTR5 = parameter.attr5;
                        break;
                    case "MY_SPACE_OSHEE_PAYMENTS_PAGE":
                        MY_SPACE_OSHEE_PAYMENTS_PAGE_ATTR5 = parameter.attr5;
                        break;
                    case "MY_SPACE_PAYMENTS_PAGE":
                        MY_SPACE_PAYMENTS_PAGE_ATTR5 = parameter.attr5;
                        break;
                    case "MY_SPACE_MYDOCUMENTS_PAGE":
                        MY_SPACE_MYDOCUMENTS_PAGE_ATTR5 = parameter.attr5;
                        break;
                    case "MY_SPACE_SPARE_1":
                        MY_SPACE_SPARE_1_ATTR5 = parameter.attr5;
                        break;
                    case "MY_SPACE_SPARE_2":
                        MY_SPACE_SPARE_2_ATTR5 = parameter.attr5;
                        break;
                    case "MY_SPACE_SPARE_3":
                        MY_SPACE_SPARE_3_ATTR5 = parameter.attr5;
                        break;
                    default:
                        break;
                }

            }
        }


        /// <summary>
        /// These properties carry initializer defaults. Static initializers run before any member
        /// of the class is first used, so the defaults are in place before the loader runs even
        /// though they are declared after it.
        /// </summary>
        public static string getUseFullInfoUrl { get; set; } =
            "https://mobile.portal.example/WebMobile/Services/HelpfulInfo.aspx";
        public static string getTermOfUseUrl { get; set; } =
            "https://mobile.portal.example/WebMobile/Services/TermsOfUse.aspx";
        public static string getPrivacyPoliciesUrl { get; set; } =
            "https://mobile.portal.example/WebMobile/Services/PrivacyPolicy.aspx";
        public static string getMySpaceUrl { get; set; } =
            "https://mobile.portal.example/WebMobile/Services/Misc/";
        public static string getAlbaniaMainPageUrl { get; set; } =
            "https://mobile.portal.example/WebMobile/Services/Home.aspx";
        public static string getServiceCatalogUrl { get; set; } =
            "https://mobile.portal.example/WebMobile/Services/UseService.aspx";
        /// <summary>
        /// These four defaults are custom-scheme URIs rather than web pages; each can be replaced
        /// by the parameter mapped to it in the loader.
        /// </summary>
        public static string getServiceUrlRequiresLogin { get; set; } =
            "al.solvavik.quareto://login";
        public static string getServiceUrlRedirectOnError { get; set; } =
            "al.solvavik.quareto://error";
        /// <summary>
        /// This default and the next end in an empty query value, so text must be appended to make
        /// a complete URI.
        /// </summary>
        public static string getRedirectToExternalUrl { get; set; } =
            "al.solvavik.quareto://external?url=";
        public static string getRedirectToService { get; set; } =
            "al.solvavik.quareto://service?code=";
        /// <summary>
        /// A relative path fragment, as is the forms download pattern below, whereas the print
        /// pattern is an absolute address.
        /// </summary>
        public static string getServiceUrlDownloadPattern { get; set; } = "Handlers/DownloadService.ashx";
        public static string getFormsServerDownloadPattern { get; set; } = "DownloadForm.aspx";
        public static string getFormsServerPrintPattern { get; set; } = "https://forms.portal.example/FormsHub/Printing/";
        public static string SHOW_POPUP_IN_APP_HOMEPAGE { get; set; } = "N";
        /// <summary>
        /// These defaults equal the loader's parse fallbacks, so a missing parameter and an
        /// unparseable one give the same scale.
        /// </summary>
        public static double POPUP_WIDTH_SCALE { get; set; } = 0.8;
        public static double POPUP_HEIGHT_SCALE { get; set; } = 0.36;
        /// <summary>
        /// Popup texts used until REGISTER_SUCCESS_TITLE and REGISTER_SUCCESS_MSG parameters
        /// replace them.
        /// </summary>
        public static string REGISTER_SUCCESS_TITLE { get; set; } = "Kujdes!";
        public static string REGISTER_SUCCESS_MSG { get; set; } = "Për të aktivizuar llogarinë tuaj ju lutemi klikoni në linkun e dërguar në e-mail.";


        /// <summary>
        /// A readonly field, not a property, and never set by the loader; the string is a font file
        /// name and a family name joined by '#'.
        /// </summary>
        public static readonly string DefaultLabelFontFamily = "NeueHaasGroteskDisplayW02Lt.ttf#NeueHaasGroteskDisp W02 Lt";
    }
}
