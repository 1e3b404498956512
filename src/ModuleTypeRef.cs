/*
 * Stores a reference to a module type by class name and looks up and caches the type only when it
 * is first asked for.
 */
namespace Planetbase
{
  public struct ModuleTypeRef
  {
    private string mName;
    private ModuleType mModuleType;

    /// <summary>
    /// Only the type name is stored, so a reference can name a type that has not yet been built or
    /// added to the list.
    /// </summary>
    public void set<T>()
    {
      this.mName = typeof (T).Name;
    }

    /// <summary>
    /// This returns null when nothing was set. A failed lookup stays null and is retried on the
    /// next call, and because this is a struct, a copy caches its result separately.
    /// </summary>
    public ModuleType get()
    {
      if (this.mModuleType == null && this.mName != null)
      {
        this.mModuleType = TypeList<ModuleType, ModuleTypeList>.find(this.mName);
      }
      return this.mModuleType;
    }
  }
}
