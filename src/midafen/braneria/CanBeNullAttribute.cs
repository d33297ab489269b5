using UnityEngine;
using System;

namespace midafen.braneria
{
    //
    // Summary:
    //     Marks a field as allowed to be null, for editor indication of nullness.
    [AttributeUsage(AttributeTargets.Field)]
    public class CanBeNullAttribute : Attribute
    {
    	public bool canBeNull;
    	
        /// <summary>
        /// Applying the attribute always yields canBeNull true; the field can still be changed
        /// afterwards.
        /// </summary>
        public CanBeNullAttribute()
        {
            canBeNull = true;
        }
    }

}
