/*
 * Carries a container's colour, set number and alias to handlers; every property has a public
 * setter, so a handler may change them.
 */
using System;
using System.Windows.Media;

namespace RENVINIX.Atlas.Api.Presentation
{
    public sealed class ContainerPropertyChangedEventArgs : EventArgs
    {
        public ContainerPropertyChangedEventArgs(Color color, int setNumber, string alias)
        {
            Color = color;
            SetNumber = setNumber;
            Alias = alias;
        }

        public string Alias { get; set; }
        public Color Color { get; set; }
        public int SetNumber { get; set; }
    }
}
