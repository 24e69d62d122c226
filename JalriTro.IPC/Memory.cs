/*
 * Base for named memory entries that normalises names, raises property-change notifications and
 * sets internal flags marking name or value changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalriTro.IPC
{
  public abstract class Memory : INotifyPropertyChanged
  {
    public const int MaxNameLength = 64;

    public MemoryType MemoryType { get; set; }
    public int Address { get; internal set; }
    public string Name
    {
      get => _name;
      set
      {
        if (value == null) { value = string.Empty; }
        // Names over 64 characters are cut, not rejected, so a 70-character name keeps its first
        // 64.
        if (value.Length > MaxNameLength) { value = value.Substring(0, MaxNameLength); }
        // Skipping equal values stops the flag and event firing when nothing changed, even for
        // null over an empty name.
        if (string.Equals(_name, value)) { return; }
        _name = value;
        NameHasChanged = true;
        NotifyPropertyChanged();
      }
    }
    public bool HasName => string.IsNullOrEmpty(_name) == false;
    internal bool NameHasChanged { get; set; }
    internal bool ValueHasChanged { get; set; }

    public abstract void Reset();

    public event PropertyChangedEventHandler PropertyChanged;
    protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    /// <summary>
    /// Starting empty makes HasName false and keeps Name from returning null.
    /// </summary>
    private string _name = string.Empty;
    public override string ToString() => Name;
  }
}
