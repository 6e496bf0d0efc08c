using System.Collections.Generic;

using Selvedex.Core;

namespace Selvedex.ModLib
{
	public sealed class FutureMessageExpression
	{
		/// <summary>
		/// Callback to add data fields in construction
		/// </summary>
		/// <param name="meta"></param>
		public delegate void MetadataBuilder(Dictionary<string, string> meta);

		public FutureMessage Message;

		public FutureMessageExpression(FutureMessage message)
		{
			Message = message;
		}

		public FutureMessageExpression OfType(FutureMessageType messageType)
		{
			Message.MessageType = messageType;
			return this;
		}
		public FutureMessageExpression To(uint toHash)
		{
			Message.ToHash = toHash;
			return this;
		}
		public FutureMessageExpression To(GTA.Ped toPed)
		{
			Message.ToHash = (uint)toPed.Model.Hash;
			return this;
		}
		public FutureMessageExpression From(string fromName, GTA.Graphics.TextureAsset? fromTexture = null)
		{
			Message.FromName = fromName;
			if (fromTexture.HasValue)
			{
				Message.FromTexture = fromTexture.Value;
			}
			return this;
		}
		public FutureMessageExpression Body(string body)
		{
			Message.BodyText = body;
			return this;
		}
		public FutureMessageExpression Important(bool important = true)
		{
			Message.IsImportant = important;
			return this;
		}
		public FutureMessageExpression Meta(string name, string value = "True")
		{
			Message.Metadata[name] = value;
			return this;
		}
		public FutureMessageExpression Meta(string name, object value)
		{
			Message.Metadata[name] = value?.ToString() ?? "";
			return this;
		}
		public FutureMessageExpression Meta(MetadataBuilder builder)
		{
			builder(Message.Metadata);
			return this;
		}
		public FutureMessageExpression DeliverASAP()
		{
			Message.DeliveryType = FutureMessageDeliveryType.ASAP;
			return this;
		}
		public FutureMessageExpression DeliverOnTimeout(double length)
		{
			Message.DeliveryType = FutureMessageDeliveryType.OnTimeout;
			Message.Timeout = new LocalTimeout(length);
			return this;
		}
	}//end expression

	/// <summary>
	/// Holds messages until the player can control the character and the game is not paused. Each
	/// message goes only to the character whose model hash matches ToHash.
	/// </summary>
	public sealed class FutureMessageSchedule
	{
		public readonly IModTextUIEx Messenger;

		public readonly List<FutureMessage> Messages = new List<FutureMessage>();

		public readonly List<FutureMessageIO> Decorators = new List<FutureMessageIO>();

		public readonly List<FutureMessageFilter> Filters = new List<FutureMessageFilter>();
		
		public readonly List<FutureMessageIO> Followups = new List<FutureMessageIO>();

		internal FutureMessageSchedule(IModTextUIEx messenger) => Messenger = messenger;

		/// <summary>
		/// Decorators will, before each delivery, be invoked in the order they were inserted,
		/// and may modify the message before it is shown.
		/// </summary>
		/// <param name="builder"></param>
		public void AddDecorator(FutureMessageIO builder)
		{
			if (Decorators.Contains(builder))
				return;
			Decorators.Add(builder);
		}
		/// <summary>
		/// Filters are special inserts what will, if returned false, cancel the final phase - read "delivery" - from occuring, and request to be retried on next loop execution
		/// </summary>
		/// <param name="filter"></param>
		public void AddFilter(FutureMessageFilter filter)
		{
			if (Filters.Contains(filter))
				return;
			Filters.Add(filter);
		}
		/// <summary>
		/// Followup are special inserts what will, after the delivery is finished, be invoked. Their callers cannot return a value and thus, cannot cancel the final phase of delivery.
		/// </summary>
		/// <param name="followup"></param>
		public void AddFollowup(FutureMessageIO followup)
		{
			if (Followups.Contains(followup))
				return;
			Followups.Add(followup);
		}

		public void Add(FutureMessage message) => Messages.Add(message);
		public void Add(FutureMessageExpressor builder)
		{
			var result = new FutureMessage();
			builder(new FutureMessageExpression(result));
			Messages.Add(result);
		}

		public bool HasPendingMessage(FutureMessageFilter test)
		{
			foreach (var msg in Messages)
			{
				if (msg.IsFinished)
					continue;

				if (test(msg))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true when a message was delivered/skipped/expired
		/// </summary>
		/// <returns></returns>
		public bool Tick(float elapsed)
		{
			if (Messages.Count == 0)
			{
				return false;
			}

			if (!GTA.Game.Player.CanControlCharacter)
			{
				return false;
			}
			if (GTA.Game.IsPaused)
			{
				return false;
			}

			uint phash = (uint)GTA.Game.Player.Character.Model.Hash;
			foreach (var msg in Messages)
			{
				// A message with no target can never be delivered, so it is marked skipped and
				// removed in the cleanup pass below.
				if (msg.ToHash == 0u) // no target specified? skip
				{
					msg.Skip();
				}
				else if (msg.ToHash == phash)
				{
					if (msg.DeliveryType == FutureMessageDeliveryType.ASAP)
					{
						AttemptDelivery(msg);
					}
					else if (msg.DeliveryType == FutureMessageDeliveryType.OnTimeout)
					{
						// The timeout only advances while the target character is the one being
						// played, so time spent as another character does not count.
						msg.Timeout.Elapse(elapsed);
						if (msg.Timeout.IsElapsed)
						{
							AttemptDelivery(msg);
						}
					}
				}
			}

			int wasCount = Messages.Count;
			// Removes from the end so that removing an item does not shift the indices still to be
			// visited.
			for (int i = Messages.Count - 1; i >= 0; i--)
			{
				if(Messages[i].IsFinished) Messages.RemoveAt(i);
			}
			if (Messages.Count < wasCount)
				return true;

			return false;
		}

		/// <summary>
		/// Runs each <see cref="Filters"/> entry, then delivers the message unless it was filtered out or skipped
		/// </summary>
		/// <param name="message"></param>
		private bool AttemptDelivery(FutureMessage message)
		{
			// The first filter that rejects stops delivery and restarts the timeout, so an
			// OnTimeout message waits its full length again before the next try.
			foreach (var filter in Filters)
			{
				if (!filter(message))
				{
					// this is why a filter must not have side effects
					message.Timeout?.Reset();
					return false;
				}
			}
			if (message.IsSkipped)
			{
				return false;
			}

			Deliver(message);
			return true;
		}

		/// <summary>
		/// Invokes each <see cref="Decorators"/> entry, then uses <see cref="Messenger"/> to show the <see cref="FutureMessage"/>.
		/// </summary>
		/// <param name="message"></param>
		private void Deliver(FutureMessage message)
		{
			foreach (var decorator in Decorators)
			{
				decorator(message);
			}

			var body = message.BodyText;
			// Checked after decorators, since a decorator may set or clear the body; a blank body
			// skips the message instead of showing it.
			if (string.IsNullOrWhiteSpace(body))
			{
				message.Skip();
				return;
			}

			switch (message.MessageType)
			{
				case FutureMessageType.Notification:
					Messenger.Notify(body);
					break;
				case FutureMessageType.UpdateText:
					Messenger.ShowUpdate(body, 5000, true);
					break;
				case FutureMessageType.Subtitle:
					Messenger.ShowMessage(body, 5000);
					break;
				case FutureMessageType.HelpText:
					Messenger.ShowHelp(body, -1, BeepType.Info);
					break;
				case FutureMessageType.PhoneText:
					// Phone texts with no sender picture use the default character picture.
					var sender = message.FromTexture ?? new GTA.Graphics.TextureAsset(new GTA.Graphics.Txd("CHAR_DEFAULT"), "CHAR_DEFAULT");
					Messenger.ShowTextMessage(message.FromName, sender, body, message.IsImportant);
					break;
			}

			foreach (var followup in Followups)
			{
				followup(message);
			}

			// Followups run before IsDelivered is set, so a followup sees the message as not yet
			// delivered.
			message.IsDelivered = true;
		}

		internal void Load(DataFile file, string section, System.Globalization.CultureInfo culture)
		{
			// read each message
			int messageCount = file.GetValue(section, "MessageCount", 0, culture);
			for (int i = 0; i < messageCount; i++)
			{
				// Subsection names must match those written by Save; missing subsections are
				// skipped, so the loaded count can be lower than MessageCount.
				string subsection = $@"{section}_Message_{i}";
				if (file.ContainsSection(subsection))
				{
					var added = new FutureMessage();
					added.LoadState(file, subsection, culture);
					Messages.Add(added);
				}
			}
		}
		internal void Save(DataFile file, string section, System.Globalization.CultureInfo culture)
		{
			//save messages
			int messageCount = Messages.Count;
			file.SetValue(section, "MessageCount", messageCount, culture);
			for (int i = 0; i < messageCount; i++)
			{
				Messages[i].SaveState(file, $@"{section}_Message_{i}", culture);
			}
		}
	}
}
