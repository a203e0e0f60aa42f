namespace Dorbevio.API.Utilities.ServiceLocator
{
    using System.ComponentModel.Composition.Hosting;

    /// <summary>
    /// Hands out the MEF parts that this library exports.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// Thread-safe container over the parts of this assembly.
        /// </summary>
        private static readonly CompositionContainer Container =
            new CompositionContainer(new AssemblyCatalog(typeof(ServiceLocator).Assembly), true);

        /// <summary>
        /// Returns the exported instance of the given type, as its creation policy directs.
        /// </summary>
        /// <typeparam name="T">Exported type.</typeparam>
        /// <returns>The instance.</returns>
        public static T GetInstance<T>()
        {
            return Container.GetExportedValue<T>();
        }
    }
}
