/*
 * Marker attribute with no members; it can be placed only on classes.
 */
using System;

namespace SpitfireApi
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SpitfireMethodAttribute : Attribute
    {
    }
}
