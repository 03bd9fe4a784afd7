// Hides the date picker whose id is given when a click lands outside its input and drop-down.
export function Init(id, dotNetReference) {
    document.addEventListener('click', event => {
        const input = document.getElementById('container-' + id);
        const dropdown = document.getElementById(id + '-dropdownMenu');
        if (!dropdown || dropdown.classList.contains('d-none')) return;
        if (input?.contains(event.target) || dropdown.contains(event.target)) return;
        dotNetReference.invokeMethodAsync('HideDatePicker');
    });
}
