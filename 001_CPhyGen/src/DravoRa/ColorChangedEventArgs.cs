/*
 * Event data type that adds nothing to what EventArgs provides.
 */
using System;

namespace DravoRa
{
    public class ColorChangedEventArgs : EventArgs
    {
    }
}
