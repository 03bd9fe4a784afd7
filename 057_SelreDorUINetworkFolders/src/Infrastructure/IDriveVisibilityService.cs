/*
 * Asynchronous operations to hide or show one drive by its letter, or to show all drives.
 */
using SelreDor.UI.NetworkFolders.Abstractions.Domain.ValueObjects;

namespace SelreDor.UI.NetworkFolders.Infrastructure;

public interface IDriveVisibilityService
{
    public Task HideDriveAsync(DriveLetter driveLetter);

    public Task ShowDriveAsync(DriveLetter driveLetter);

    public Task ShowAllAsync();
}
