/*
 * Holds the state shared by every typed socket: a display label, a label colour and a link flag,
 * each stored as given with no validation.
 */
using System.Windows.Media;

namespace JalriTro.Plugins
{
    public class Socket
    {
        private string _Label;
        public string Label
        {
            get { return _Label; }
            set
            {
                if (_Label != value)
                {
                    _Label = value;
                }
            }
        }

        /// <summary>
        /// A Socket built directly rather than through a Create* method keeps the default Color
        /// value until one is set.
        /// </summary>
        private Color _LabelColor;
        public Color LabelColor
        {
            get { return _LabelColor; }
            set
            {
                if (_LabelColor != value)
                {
                    _LabelColor = value;
                }
            }
        }

        /// <summary>
        /// IsLinked is false for a new socket, and nothing in this class sets it.
        /// </summary>
        private bool _IsLinked;
        /// <summary>
        /// Will indicate when Socket is Linked or not
        /// </summary>
        public bool IsLinked
        {
            get { return _IsLinked; }
            set
            {
                if (_IsLinked != value)
                {
                    _IsLinked = value;
                }
            }
        }
    }
}
