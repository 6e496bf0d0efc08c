// Stand-in for the iFruitAddon2 library (phone contacts): not the real library; a phone kept in memory that rings a
// contact for its DialTimeout of game time and then raises Answered. Phone events print on channel "phone".
using System.Collections.Generic;

using GTA;

namespace iFruitAddon2
{
	public delegate void ContactAnsweredEvent(iFruitContact contact);

	/// <summary>
	/// The texture dictionary used as a contact's picture (the text phone shows no pictures).
	/// </summary>
	public class ContactIcon
	{
		public ContactIcon(string txd)
		{
		}
	}

	public class iFruitContact
	{
		public string Name { get; }
		public bool Active { get; set; } = true;
		/// <summary>
		/// How long the phone rings before the contact answers, in milliseconds of game time.
		/// </summary>
		public int DialTimeout { get; set; }
		public ContactIcon Icon { get; set; }

		public event ContactAnsweredEvent Answered;

		public iFruitContact(string name)
		{
			Name = name;
		}

		internal void OnAnswered()
		{
			Answered?.Invoke(this);
		}
	}

	public class iFruitContactCollection : List<iFruitContact>
	{
	}

	/// <summary>
	/// The phone. The script calls Update every frame, which carries a call on.
	/// </summary>
	public class CustomiFruit
	{
		static readonly List<CustomiFruit> phones = new List<CustomiFruit>();

		// The contact being rung, and the game time the ringing began; null when no call is ringing.
		iFruitContact dialling;
		int dialStart;
		// Open from dialling until Close.
		bool open;

		public iFruitContactCollection Contacts { get; } = new iFruitContactCollection();

		public CustomiFruit()
		{
			phones.Add(this);
		}

		/// <summary>
		/// Dials the contact of that name (any case) on whichever phone holds it; false if no phone does.
		/// </summary>
		public static bool DialContact(string name)
		{
			foreach (CustomiFruit phone in phones)
			{
				foreach (iFruitContact contact in phone.Contacts)
				{
					if (string.Equals(contact.Name, name, System.StringComparison.OrdinalIgnoreCase))
					{
						phone.Dial(contact);
						return true;
					}
				}
			}
			return false;
		}

		void Dial(iFruitContact contact)
		{
			open = true;
			dialling = contact;
			dialStart = Game.GameTime;
			StandIn.Output.Print("phone", "dialling " + contact.Name);
		}

		public void Update()
		{
			if (dialling == null || Game.GameTime - dialStart < dialling.DialTimeout)
			{
				return;
			}
			iFruitContact contact = dialling;
			dialling = null;
			if (!contact.Active)
			{
				StandIn.Output.Print("phone", contact.Name + " did not answer");
				return;
			}
			StandIn.Output.Print("phone", contact.Name + " answered");
			contact.OnAnswered();
		}

		/// <summary>
		/// Closes the phone, ending any call.
		/// </summary>
		public void Close()
		{
			dialling = null;
			if (open)
			{
				open = false;
				StandIn.Output.Print("phone", "closed");
			}
		}
	}
}
