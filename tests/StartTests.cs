using System.IO;
using Xunit;

namespace Selvedex.Tests
{
	public class StartTests
	{
		[Fact]
		public void PhoneContactOpensTheMainMenu()
		{
			using (var session = new ScriptSession())
			{
				Assert.True(session.Saw("has started"));
				int mark = session.Mark();
				session.Phone("Roxie");
				Assert.True(session.Saw("[phone] Roxie answered", mark));
				Assert.True(session.Saw("Roxie On Call | Main Menu", mark));
				session.AssertNoErrors();
			}
		}
	}
}
