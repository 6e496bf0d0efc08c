/*
 * Drives worker programs on a WorkSite frame by frame. It checks that steps run in order, with
 * Wait holding back later ones, and that Abort stops a cycling worker and marks it finished.
 */
using System.Collections.Generic;
using Selvedex.Bebop;
using Xunit;

namespace Selvedex.Tests
{
	public class BebopTests
	{
		[Fact]
		public void WorkerProgramRunsItsStepsInOrderAsFramesPass()
		{
			var site = new WorkSite();
			var log = new List<string>();
			site.Perform(Start => Start
				.Do(c => log.Add("first"))
				.Wait(100f)
				.Do(c => log.Add("after wait")));

			site.Continue(10f);
			Assert.Equal(new[] { "first" }, log);
			// Twelve more frames of 10 add 120 to the first 10, which passes the wait of 100.
			for (int i = 0; i < 12; i++) site.Continue(10f);
			Assert.Equal(new[] { "first", "after wait" }, log);
		}

		[Fact]
		public void AbortedWorkerStopsRunning()
		{
			var site = new WorkSite();
			int cycles = 0;
			var worker = site.Perform(Start => Start
				.Cycle(50f)
					.Do(c => cycles++));

			for (int i = 0; i < 10; i++) site.Continue(25f);
			int before = cycles;
			Assert.True(before > 1);
			worker.Abort();
			for (int i = 0; i < 10; i++) site.Continue(25f);
			Assert.Equal(before, cycles);
			Assert.True(worker.IsFinished);
		}
	}
}
