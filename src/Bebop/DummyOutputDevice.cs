/*
 * Output device that discards everything; its private constructor leaves the shared Singleton as
 * the only instance.
 */
namespace Selvedex.Bebop
{
    public sealed class DummyOutputDevice : IWorkerOutputDevice
    {
        void IWorkerOutputDevice.OutputDirectItem(object item) { }

        void IWorkerOutputDevice.OutputLinedItem(object item) { }

        private DummyOutputDevice() { }

        public static readonly IWorkerOutputDevice Singleton = new DummyOutputDevice();
    }
}
