namespace MainMenu.ItemsEnumerable
{
  /// <summary>
  /// A flat list of items that a table pages through.
  /// </summary>
  public interface IDataProvider
  {
    int ItemsCount { get; }

    object GetItem(int index);
  }
}
