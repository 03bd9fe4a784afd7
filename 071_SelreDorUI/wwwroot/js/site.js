// Called by the version picker when it is shown.
window.InitVersionPicker = function () { };
