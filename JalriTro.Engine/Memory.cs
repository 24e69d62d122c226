using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalriTro.Engine
{
    /// <summary>
    /// Represents a memory element.
    /// </summary>
    public abstract class Memory : INotifyPropertyChanged
    {
        /// <summary>
        /// Represents the maximum length of the name.
        /// </summary>
        public const int MaxNameLength = 64;

        /// <summary>
        /// Contains the name of the memory.
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// Resets the memory state.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Gets or sets the memory type.
        /// </summary>
        public MemoryType MemoryType { get; set; }

        /// <summary>
        /// Gets the address of the memory element in the <see cref="MemoryMap"/>.
        /// </summary>
        public int Address { get; internal set; }

        /// <summary>
        /// Gets or sets the name of the memory element.
        /// Name must be 64 characters or less.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                // Null is stored as an empty string, so HasName and the equality check below never
                // see null.
                if (value == null)
                {
                    value = string.Empty;
                }

                // Over-long names are cut, not rejected: a 70-character name keeps only its first
                // 64 characters.
                if (value.Length > MaxNameLength)
                {
                    value = value.Substring(0, MaxNameLength);
                }

                // The comparison runs after truncation. Setting a name equal to the current one,
                // or a longer one that shares its first 64 characters, sets no flag and raises no
                // event.
                if (string.Equals(_name, value))
                {
                    return;
                }

                _name = value;
                // Nothing in this class clears this flag; it stays set until other code resets it.
                NameHasChanged = true;

                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Gets if the current instance has a name.
        /// </summary>
        public bool HasName => !string.IsNullOrEmpty(_name);

        /// <summary>
        /// Cached value that indicates if <see cref="Name"/> was set.
        /// </summary>
        internal bool NameHasChanged { get; set; }

        /// <summary>
        /// Cached value that indicates if the value was changed.
        /// </summary>
        internal bool ValueHasChanged { get; set; }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Fires the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">An string value that indicates the name of the property that changed.</param>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null-conditional reads the delegate once, so a handler removed meanwhile cannot
            // cause a null call.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns a string that represents the current memory.
        /// </summary>
        /// <returns>A <b>String</b> that represents the current memory.</returns>
        public override string ToString() => Name;
    }
}
