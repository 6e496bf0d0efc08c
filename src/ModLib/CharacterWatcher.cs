/*
 * Tracks the player's ped model across calls to Watch to detect character switches.
 * HasJustSwitched is true for one call after the model changes, and the previous model is kept so
 * that both identities can be resolved through PlayerId.
 */
using GTA;

namespace Selvedex.ModLib
{
	public sealed class CharacterWatcher
	{
		public Ped PlayerCharacter
		{
			get;
			private set;
		}

		public Model LastCharacterModel
		{
			get;
			private set;
		}

		public PlayerIdentity LastIdentity
		{
			get
			{
				// The model hash is cast to uint before the identity lookup.
				return LastCharacterModel != null ?
					PlayerId.GetIdentityOf((uint)LastCharacterModel.Hash) : PlayerIdentity.Unknown;
			}
		}

		public Model CurrentCharacterModel
		{
			get;
			private set;
		}

		public PlayerIdentity CurrentIdentity
		{
			get
			{
				return CurrentCharacterModel != null ?
					PlayerId.GetIdentityOf((uint)CurrentCharacterModel.Hash) : PlayerIdentity.Unknown;
			}
		}

		public bool HasJustSwitched
		{
			get;
			private set;
		}

		public void Watch()
		{
			if (Game.Player == null)
			{
				return;
			}

			PlayerCharacter = Game.Player.Character;

			Model currentModel = PlayerCharacter.Model;

			// On the first call the current model differs from the unset one, so that call also
			// counts as a switch.
			if (currentModel != CurrentCharacterModel)
			{
				// player has switched. Remember the previous model.
				LastCharacterModel = CurrentCharacterModel;
				CurrentCharacterModel = currentModel;

				HasJustSwitched = true;
			}
			else if (HasJustSwitched)
			{
				// the character is still being watched so reset the switched property.
				HasJustSwitched = false;
			}
		}
	}
}
