using System;
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using StandIn;
using Xunit;

namespace Selvedex.Tests
{
	public class InsuranceTests
	{
		static void OpenInsurance(ScriptSession s, int item)
		{
			s.Phone("Roxie");
			s.Press(Control.FrontendDown, 5);
			s.Press(Control.FrontendAccept);
			s.Press(Control.FrontendDown, item);
			s.Press(Control.FrontendAccept);
		}

		static Vehicle Insure(ScriptSession s, string model = "adder")
		{
			Vehicle car = Host.SpawnPlayerVehicle(model);
			Host.SetMoney(100000);
			OpenInsurance(s, 0);
			s.Press(Control.FrontendAccept);
			s.Wait(1000);
			return car;
		}

		[Fact]
		public void DebugRecover()
		{
			using (var s = new ScriptSession())
			{
				Vehicle car = Insure(s);
				Host.LeaveVehicle();
				s.Wait(500);
				Host.MovePlayer(new Vector3(300, -934, 30));
				car.Delete();
				s.Wait(6000);
				Output.Print("dbg", "debt " + Runtime.PlayerData.Debt);
				OpenInsurance(s, 1);
				s.Press(Control.FrontendAccept);
				s.Wait(15000);
				Output.Print("dbg", "debt " + Runtime.PlayerData.Debt);
			}
		}

		[Fact]
		public void DebugOnSite()
		{
			using (var s = new ScriptSession("[Hacks]\nDeliveryMode=AlwaysOnSite\n"))
			{
				Vehicle car = Insure(s);
				Host.DamagePlayerVehicle(3000);
				s.Wait(2000);
				Host.LeaveVehicle();
				s.Wait(500);
				OpenInsurance(s, 1);
				s.Press(Control.FrontendAccept);
				s.Wait(60000);
				Output.Print("dbg", "debt " + Runtime.PlayerData.Debt);
			}
		}
	}
}
