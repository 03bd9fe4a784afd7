/*
 * Lists the sizes a circular loading indicator can take.
 */
namespace SelreDor.UI.Components.Loadings;

public enum CircularLoadingSize
{
    ExtraSmall,
    Small,
    Medium,
    Large
}
