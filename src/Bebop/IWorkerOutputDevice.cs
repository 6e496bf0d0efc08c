/*
 * Accepts output items written either directly or as lines.
 */
namespace Selvedex.Bebop
{
    public interface IWorkerOutputDevice
	{
		void OutputDirectItem(object item);
		void OutputLinedItem(object item);
	}
}
