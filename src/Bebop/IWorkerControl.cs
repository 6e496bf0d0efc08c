/*
 * Declares the operations that control a worker: continue, reset, restart, pause, unpause and
 * abort.
 */
namespace Selvedex.Bebop
{
    public interface IWorkerControl
	{
		void Continue(float elapsed);
		void Reset();
		void Restart();
		void Pause();
		bool Unpause();
		void Abort();
	}
}
