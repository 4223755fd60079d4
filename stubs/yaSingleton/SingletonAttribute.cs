// Stand-in for yaSingleton (yaSingleton.Attributes.SingletonAttribute): a marker on singleton classes; nothing reads it.
using System;

namespace yaSingleton.Attributes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class SingletonAttribute : Attribute
    {
    }
}
