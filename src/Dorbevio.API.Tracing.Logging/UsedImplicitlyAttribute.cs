namespace Dorbevio.API.Base.Annotations
{
    using System;

    /// <summary>
    /// Marks a symbol as used implicitly (e.g. by reflection), so that it is not reported as unused.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}
