// The registration dialog's script: its "do not show again" cookie and its place on the page.
export function GetCookie(name) {
    const prefix = name + "=";
    const cookie = document.cookie.split("; ").find(x => x.startsWith(prefix));
    return cookie ? decodeURIComponent(cookie.substring(prefix.length)) : "";
}

export function WriteCookie(name, value) {
    const expires = new Date();
    expires.setFullYear(expires.getFullYear() + 10);
    document.cookie = name + "=" + encodeURIComponent(value) + "; expires=" + expires.toUTCString() + "; path=/; SameSite=Strict";
}

// Keeps the dialog in the bottom right corner of the window.
export function SetDialogPosition(id) {
    const element = document.getElementById(id);
    if (!element) return;
    element.style.position = "fixed";
    element.style.right = "1rem";
    element.style.bottom = "1rem";
    element.style.zIndex = "1050";
}
