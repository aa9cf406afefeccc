/*
 * Describes one local or networked player slot: its index, input and control settings,
 * customization and, once spawned, its controller and team. As an IAbstractPlayerDescriptor it
 * presents itself as a one-member group. Equality and hashing rest solely on PlayerNumber, which
 * is derived from PlayerIndex.
 */
using System;
using System.Collections.Generic;
using InControl;
using JetBrains.Annotations;
using Photon.Realtime;

public class PlayerDescriptor : IAbstractPlayerDescriptor, IEquatable<PlayerDescriptor>, IDisposable
{
	public bool Enabled;
	public int CuveIndex;
	public ControlType ControlType;
	public PlayerActions PlayerActions;
	public UIAction UiAction;
	public UnityEngine.GameObject CachedCharacter;

	[CanBeNull]
	public PlayerController PlayerController;

	public Player NetPlayer;

	[CanBeNull]
	public TeamDescriptor Team;

	public bool IsPlaying = true;

	public PlayerDescriptor(ControlType controlType, int playerIndex)
	{
		Init(playerIndex);
		this.ControlType = controlType;
	}

	public PlayerDescriptor(int customizationIndex, int playerIndex)
	{
		Init(playerIndex);
		// Replaces the CuveIndex that Init set from the player index.
		CuveIndex = customizationIndex;
	}

	public string Name => PlayerCustomization.MainName;

	public IEnumerable<PlayerDescriptor> GetPlayers()
	{
		return new[] { this };
	} 
	
	public static int GetAvailablePlayerNumber()
	{
		return PlayerManager.Players.CountUntil(pd => pd != null);
	}

	void Init(int playerIndex)
	{
		CuveIndex = playerIndex;
		PlayerIndex = playerIndex;
	}

	public PlayerNumber PlayerNumber => (PlayerNumber) PlayerIndex;
	public int PlayerIndex { get; set; }
	public InputDevice InputDevice { get; set; }
    public bool UseKeyboard { get; set; }
	/// <summary>
	/// Looks up the per-slot customization array by this descriptor's current PlayerIndex, so
	/// changing PlayerIndex changes the customization and Name returned.
	/// </summary>
	public PlayerCustomization PlayerCustomization => PlayerManager.PlayerCustomizations[PlayerIndex];

	public IEnumerable<PlayerDescriptor> Players => new[]{this};

	public void Dispose()
	{
		
	}

	/// <summary>
	/// Two descriptors at the same index are equal even if they differ in every other field.
	/// </summary>
	public bool Equals(PlayerDescriptor other)
	{
		return other.PlayerNumber == PlayerNumber;
	}

	public override bool Equals(object obj)
	{
		if (obj is PlayerDescriptor playerDescriptor)
        {
            return Equals(playerDescriptor);
		}
		return obj == this;
	}

	public override int GetHashCode()
	{
		return PlayerNumber.GetHashCode();
	}
}
