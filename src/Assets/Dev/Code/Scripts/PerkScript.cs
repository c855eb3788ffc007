/*
 * Base for perk effects: in Awake it caches the host CharacterController from the same GameObject,
 * and it exposes that controller as a PlayerController when it is one.
 */
using UnityEngine;

public class PerkScript : MonoBehaviour
{
    public CharacterController trueDealer;
    public CharacterController characterController;
    private PlayerController _playerController;
    protected PlayerController playerController
    {
        get
        {
            // Null for non-player hosts, and the cast is then retried on each access.
            if (_playerController == null)
                _playerController = characterController as PlayerController;
            return _playerController;
        }
    }

    // Use this for initialization
    void Awake()
    {
        characterController = GetComponent<CharacterController>();

    }
}
