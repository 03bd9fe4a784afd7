namespace IxdalinMvvmFramework
{
    /// <summary>
    /// A view shows the view model set as its data context.
    /// </summary>
    public interface IView
    {
        object DataContext { get; set; }
    }
}
