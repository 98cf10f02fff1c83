/// <summary>
/// Handed through Save to the data that writes itself; nothing here calls a member of it.
/// </summary>
public interface IResourceSaverEx
{
}

/// <summary>
/// Handed through Load to the data that reads itself; nothing here calls a member of it.
/// </summary>
public interface IResourceLoaderEx
{
}
