// Called by the version picker when it is shown.
window.InitVersionPicker = function () { };

// Called by the registration dialog with the registration page's address.
window.OpenInNewTab = function (url) { window.open(url, "_blank"); };
