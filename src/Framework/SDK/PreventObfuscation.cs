/*
 * Declares an attribute class with only a parameterless constructor and no members.
 */
using System;

namespace TORSATRA.Framework.SDK
{
    class PreventObfuscation : Attribute
    {
        public PreventObfuscation()
        {

        }
    }
}
