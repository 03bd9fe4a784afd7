/*
 * Message with no data that starts the folder actor's unmap-and-reload sequence, using one shared,
 * lazily created instance.
 */
namespace SelreDor.UI.NetworkFolders.Features.ListNetworkFolders;
internal sealed record RemapNetworkFolders {
  static RemapNetworkFolders _instance = null;
  public static RemapNetworkFolders Instance => _instance ??= new RemapNetworkFolders();

  private RemapNetworkFolders() { }
}
