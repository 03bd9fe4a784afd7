/*
 * Renders a language drop-down and reloads the current page with a culture query when the user
 * picks another language. The initial selection comes from the current culture, and only a change
 * made through the select's binder goes through the setter that triggers navigation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.Components;
using SelreDor.UI.Components.Icons;
using SelreDor.UI.Constants;
using SelreDor.UI.ViewModels.Language;

namespace SelreDor.UI.Shared
{
    public class LanguageSelection : ComponentBase
    {
        private string? _selectedLanguageId;

        [Inject]
        public NavigationManager NavigationManager { get; set; } = null!;

        /// <summary>
        /// Maps the configured languages on every read, so each access builds a new list.
        /// </summary>
        public IList<LanguageViewModel> SupportedLanguages => Map(Languages.SupportedLanguages);

        public string? SelectedLanguageId
        {
            get => _selectedLanguageId;
            set
            {
                // Selecting the current value again does nothing, so binding the same value back
                // causes no reload.
                if (value == _selectedLanguageId)
                {
                    return;
                }

                _selectedLanguageId = value;
                // An id that matches no supported language leaves the page where it is.
                OnSelectedLanguageChanged(SupportedLanguages.FirstOrDefault(x => x.CultureInfoName.Equals(_selectedLanguageId)));
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Matches by substring on the two-letter code. With culture de-AT, supported de-DE and
            // de-CH both match; with two or more matches only an exact culture name is taken, so
            // here nothing is selected. A single match is taken even if its region differs.
            var browserLanguages = SupportedLanguages
                .Where(x => x.CultureInfoName.Contains(CultureInfo.CurrentCulture.TwoLetterISOLanguageName));

            if (!browserLanguages.Any())
            {
                return;
            }

            // Writing the field rather than the property sets the initial choice without
            // navigating.
            _selectedLanguageId = browserLanguages.Count() == 1
                ? browserLanguages.First().CultureInfoName
                : browserLanguages.FirstOrDefault(x => x.CultureInfoName.Equals(CultureInfo.CurrentCulture.Name))?.CultureInfoName;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "pt-2 d-flex justify-content-end");

            builder.OpenComponent<Components.Icons.Icon>(2);
            builder.AddComponentParameter(3, "IconName", (string)Components.Icon.GLOBE);
            builder.AddComponentParameter(4, "Class", "pe-1");
            builder.CloseComponent();

            builder.OpenElement(6, "select");
            builder.AddAttribute(7, "id", "selectLanguage");
            builder.AddAttribute(8, "value", BindConverter.FormatValue(SelectedLanguageId));
            builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => SelectedLanguageId = value, SelectedLanguageId));
            // Tells the renderer that the change binder updates value, so the value the select
            // shows stays in step with the field.
            builder.SetUpdatesAttributeName("value");

            foreach (var language in SupportedLanguages)
            {
                builder.OpenElement(10, "option");
                builder.AddAttribute(11, "value", language.CultureInfoName);
                builder.AddContent(12, language.DisplayName);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        private void OnSelectedLanguageChanged(LanguageViewModel? language)
        {
            if (language is null)
            {
                return;
            }

            string url = AddCultureToUri(NavigationManager.Uri, language.CultureInfoName);
            NavigationManager.NavigateTo(url, true);
        }

        private static string AddCultureToUri(string uri, string cultureInfoName)
        {
            // Drops any existing query and trailing slashes before appending the culture:
            // "/app/Setup/?x=1" with fr-FR becomes "/app/Setup?culture=fr-FR".
            uri = uri.Split('?')[0].TrimEnd('/');

            return uri + "?culture=" + cultureInfoName;
        }

        private static IList<LanguageViewModel> Map(Models.LanguageModel[] languageItems)
        {
            return languageItems.Select(x => new LanguageViewModel(x.CultureInfoName, x.DisplayName)).ToList();
        }
    }
}
