using UnityEngine;

// Marks a character that spawns others (a nest, a summoner): CharacterController keeps a reference to it.
public class GenericSpawner : MonoBehaviour
{
}
