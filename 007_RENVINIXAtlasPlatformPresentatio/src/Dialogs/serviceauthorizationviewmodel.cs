/*
 * Holds and validates the OAuth-style authorization settings of a service connection: an on/off
 * flag, a client id, authorize and token URIs, an optional logout URI, and a scope. Initialize
 * fills these from an existing config or clears them, and every value passes through the same
 * property setters. The URI setters accept only absolute HTTPS addresses and store blank input as
 * null. The scope setter checks the allowed characters and trims the value. Any of these setters
 * throws ArgumentException with a formatted message on bad input. TryResolveAuthorizationConfig
 * turns the edited state back into a config, or shows an error box when required parts are
 * missing.
 */
using System;
using System.Text.RegularExpressions;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using Newtonsoft.Json;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    internal class ServiceAuthorizationViewModel : ViewModelBase
    {
        private readonly IDialogProvider dialogProvider;
        private bool enabled;
        private string clientId = string.Empty;
        private Uri authorizeUri;
        private Uri logoutUri;
        private Uri tokenUri;
        private string scope = string.Empty;

        public ServiceAuthorizationViewModel(IDialogProvider dialogProvider)
        {
            this.dialogProvider = dialogProvider ?? throw new ArgumentNullException(nameof(dialogProvider));
        }

        public bool IsEnabled
        {
            get => enabled;
            set => SetProperty(ref enabled, value);
        }

        public string ClientId
        {
            get => clientId;
            set => SetProperty(ref clientId, value);
        }

        public string AuthorizeUri
        {
            // Returns null rather than an empty string when no URI is set.
            get => authorizeUri?.ToString();
            set
            {
                // Blank input stores null. Invalid input throws before the field is touched, so
                // the previous URI is kept.
                var uri = ValidateUri(PresentationResources.ServiceConnectionAuthorizeUriTitle, value);
                SetProperty(ref authorizeUri, uri);
            }
        }

        public string TokenUri
        {
            get => tokenUri?.ToString();
            set
            {
                var uri = ValidateUri(PresentationResources.ServiceConnectionTokenUriTitle, value);
                SetProperty(ref tokenUri, uri);
            }
        }

        public string LogoutUri
        {
            get => logoutUri?.ToString();
            set
            {
                var uri = ValidateUri(PresentationResources.ServiceConnectionLogoutUriTitle, value);
                SetProperty(ref logoutUri, uri);
            }
        }

        public string Scope
        {
            get => scope;
            set
            {
                string result = ValidateScope(PresentationResources.ServiceConnectionScopeTitle, value);
                SetProperty(ref scope, result);
            }
        }

        public void Initialize(ServiceAuthorizationConfig authorizationConfig = null)
        {
            if (authorizationConfig == null)
            {
                // With no config every field is cleared; the empty strings reach ValidateUri as
                // blank input and store null URIs.
                IsEnabled = false;
                ClientId = string.Empty;
                AuthorizeUri = string.Empty;
                TokenUri = string.Empty;
                LogoutUri = string.Empty;
                Scope = string.Empty;
            }
            else
            {
                IsEnabled = true;
                ClientId = authorizationConfig.ClientId;
                // Existing URIs are turned back into strings, so they pass the same HTTPS check as
                // typed input. A missing logout URI or scope becomes an empty string.
                AuthorizeUri = authorizationConfig.AuthorizeUri.ToString();
                TokenUri = authorizationConfig.TokenUri.ToString();
                LogoutUri = authorizationConfig.LogoutUri?.ToString() ?? string.Empty;
                Scope = authorizationConfig.Scope ?? string.Empty;
            }
        }

        internal bool TryResolveAuthorizationConfig(IWindow window, out ServiceAuthorizationConfig serviceAuthorizationConfig)
        {
            // Disabled authorization counts as success with a null config, not as an error.
            if (!IsEnabled)
            {
                serviceAuthorizationConfig = null;
                return true;
            }

            // Client id, authorize URI and token URI are required; the logout URI and scope are
            // optional.
            if (string.IsNullOrEmpty(clientId) || authorizeUri == null || tokenUri == null)
            {
                dialogProvider.ShowErrorMessageBox(
                    PresentationResources.ServiceConnectionAuthUndefinedErrorMessage,
                    "Incomplete Configuration",
                    window,
                    true);

                serviceAuthorizationConfig = null;
                return false;
            }

            if (string.IsNullOrEmpty(this.scope))
            {
                // An empty scope is replaced through the property rather than the field, so the
                // new value goes through validation and change notification.
                this.Scope = DefaultScope;
            }

            serviceAuthorizationConfig = new ServiceAuthorizationConfig(clientId, authorizeUri, tokenUri, logoutUri, this.scope);
            return true;

        }


        private static Uri ValidateUri(string displayName, string value)
        {
            // Underscores are removed from the title before it is formatted into the error
            // message.
            var propertyName = displayName.Replace("_", "");

            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            if (!Uri.TryCreate(value, UriKind.Absolute, out Uri uri))
            {
                var message = string.Format(PresentationResources.ServiceConnectionAuthorizationUriValidationMessage, propertyName);
                throw new ArgumentException(message);
            }

            if (uri.Scheme != Uri.UriSchemeHttps)
            {
                var message = string.Format(PresentationResources.ServiceConnectionAuthorizationUriSchemeValidationMessage, propertyName);
                throw new ArgumentException(message);
            }

            return uri;
        }

        private static string ValidateScope(string displayName, string value)
        {
            // The value must not be null here, because Regex.IsMatch throws ArgumentNullException
            // on null input.
            if (!ScopeValidationRegex.IsMatch(value))
            {
                var propertyName = displayName.Replace("_", "");
                var message = string.Format(PresentationResources.ServiceConnectionScopeValidationMessage, propertyName);
                throw new ArgumentException(message);
            }

            return value.Trim();
        }

        /// <summary>
        /// Matches empty input, or optional leading spaces followed by printable ASCII characters
        /// other than the double quote and backslash, with spaces allowed after the first such
        /// character. For example, "openid offline_access" matches but a value containing a
        /// backslash does not.
        /// </summary>
        private static readonly Regex ScopeValidationRegex = new Regex(@"^( *[!#-\[\]-~][ !#-\[\]-~]*)?$");

        /// <summary>
        /// Applied by TryResolveAuthorizationConfig when the scope is left empty.
        /// </summary>
        private const string DefaultScope = "openid offline_access";

    }
}
