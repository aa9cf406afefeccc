/*
 * Sorts the contact points touching a player's collider into ground and wall contacts, judged in
 * the player's own rotated frame. The constructor caches the collider's extents, its scaled offset
 * and the margins ContactMargin derives from its size. Analyze clears every output and then
 * recomputes them from the list it is given, so results reflect only the last call. Ground needs
 * several contacts spread across the underside, and a wall needs several contacts spread up one
 * side.
 */
using MyBox;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerContactAnalyzer
{
    private readonly Transform _playerTransform;
    private readonly Vector3 _playerExtents;
    private readonly PlayerController _player;
    private readonly float _heightMargin;
    private readonly Vector2 _colliderOffset;
    private float _groundHeightMax;
    private readonly float _widthMargin;
    private float _wallExtentXMin;

    public PlayerContactAnalyzer(PlayerController player)
    {
        _playerTransform = player.transform;
        _playerExtents = player.Collider.bounds.extents;
        var playerSize = player.Collider.bounds.size;

        _colliderOffset = player.Collider.offset.Multiply(player.transform.lossyScale);
        _player = player;

        // Example: a collider 1 unit tall with ContactMargin 0.1 gives a margin of 0.1 and a
        // ground threshold of -0.5 + 0.1 = -0.4. Contacts whose local y is below -0.4 count as
        // ground.
        _heightMargin = _player.ContactMargin * playerSize.y;
        _groundHeightMax = -_playerExtents.y + _heightMargin;

        _widthMargin = _player.ContactMargin * playerSize.x;
        _wallExtentXMin = _playerExtents.x - _widthMargin;
    }

    public bool OnPlatform { get; private set; }

    public bool OnGround { get; private set; }

    public bool OnWall { get; private set; }
    
    public bool WallOnLeft { get; private set; }

    public Rigidbody2D Ground { get; private set; }

    public Collider2D GroundCollider { get; private set; }

    public ContactPoint2D? GroundContact { get; private set; }

    public void Analyze(IList<ContactPoint2D> contacts)
    {
        OnPlatform =
        OnGround =
        OnWall = 
        WallOnLeft = false;
        Ground = null;
        GroundCollider = null;

        // Ground contacts come from the unfiltered list, so any tag can be ground. GroundContact
        // is the first of them, or null when there are none.
        var groundContacts = contacts.Where(IsGroundContact).ToArray();
        GroundContact = groundContacts.FirstOrNull();

        // Only contacts on colliders tagged Ground or Platform can count as walls.
        contacts = contacts.Where(c => c.collider.tag.Equals("Ground") || c.collider.tag.Equals("Platform")).ToArray();

        var wallContactsLeft = contacts.Where(IsLeftWallContact).ToArray();
        var wallContactsRight = contacts.Where(IsRightWallContact).ToArray();

        // A single touching corner is not enough to count as ground. At least two ground contacts
        // are needed, and they must span more than the width margin in world x.
        if (groundContacts.Length > 1 && ExtentX(groundContacts) > _widthMargin)
        {
            OnGround = true;
            Ground = GroundContact.Value.rigidbody;
            GroundCollider = GroundContact.Value.collider;
            OnPlatform = GroundCollider.tag.Equals("Platform");
        }

        if (wallContactsLeft.Length > 1 && ExtentY(wallContactsLeft) > _heightMargin ||
            wallContactsRight.Length > 1 && ExtentY(wallContactsRight) > _heightMargin)
        {
            OnWall = true;
            // When both sides qualify, WallOnLeft is true, so the left side takes precedence.
            WallOnLeft = wallContactsLeft.Length > 1 && ExtentY(wallContactsLeft) > _heightMargin;
        }
    }

    private bool IsLeftWallContact(ContactPoint2D contact)
    {
        var pos = GetIsolatedPos(contact);
        return pos.x < -_wallExtentXMin;
    }

    private bool IsRightWallContact(ContactPoint2D contact)
    {
        var pos = GetIsolatedPos(contact);
        return pos.x >  _wallExtentXMin;
    }

    private bool IsGroundContact(ContactPoint2D contact)
    {
        // A contact with a zero normal never counts as ground.
        if (contact.normal == Vector2.zero)
        {
            return false;
        }

        var pos = GetIsolatedPos(contact);
        return pos.y < _groundHeightMax;
    }

    private float ExtentX(IEnumerable<ContactPoint2D> contacts)
    {
        var min = contacts.Min(c => c.point.x);
        var max = contacts.Max(c => c.point.x);
        return Mathf.Abs(max - min);
    }

    private float ExtentY(IEnumerable<ContactPoint2D> contacts)
    {
        var min = contacts.Min(c => c.point.y);
        var max = contacts.Max(c => c.point.y);
        return Mathf.Abs(max - min);
    }

    private Vector2 GetIsolatedPos(ContactPoint2D contact)
    {
        // Moves a contact point into the collider's local frame: subtract the player's position,
        // undo its rotation, then subtract the scaled collider offset. Example: an unrotated
        // player at (2,1) with no offset maps the contact (2,0.5) to (0,-0.5).
        return (Vector2)(Quaternion.Inverse(_playerTransform.rotation) * (contact.point - (Vector2)_playerTransform.position)) - _colliderOffset;
    }
}
