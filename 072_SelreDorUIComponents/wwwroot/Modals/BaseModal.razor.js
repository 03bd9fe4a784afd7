// Shows and hides the dialog whose element id is given, through Bootstrap's modal when the page
// has loaded Bootstrap, else by toggling its classes.
export function OpenModal(id) {
    const element = document.getElementById(id);
    if (!element) return;
    if (window.bootstrap) {
        window.bootstrap.Modal.getOrCreateInstance(element).show();
        return;
    }
    element.classList.add('show');
    element.style.display = 'block';
}

export function CloseModal(id) {
    const element = document.getElementById(id);
    if (!element) return;
    if (window.bootstrap) {
        window.bootstrap.Modal.getOrCreateInstance(element).hide();
        return;
    }
    element.classList.remove('show');
    element.style.display = 'none';
}
