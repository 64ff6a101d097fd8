/*
 * Default equipment lookup that returns null for every named or direct I/O device request; derived
 * services override both methods.
 */
using System;
using System.ComponentModel;

namespace Agilent.CalTest.ModuleCommon
{
    [DesignerCategory( "Code" )]
    public class EquipmentService : CalTestService, IEquipmentService
    {
        public virtual object GetDevice( string deviceName, Type deviceType )
        {
            return null;
        }

        public virtual object GetDirectIODevice( string deviceName )
        {
            return null;
        }
    }
}
