/*
 * EventArgs subclass that carries one settable Gear value to event handlers.
 */
using System;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.ViewModel
{
    public class EditGearEventArgs: EventArgs
    {
        public Gear Gear { get; set; }
        public EditGearEventArgs()
        {
        }
    }
}
