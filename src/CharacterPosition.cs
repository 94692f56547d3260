/*
 * On Awake, moves the tagged FireBoy or WaterGirl object onto this marker's position, chosen by
 * the character field; any other value moves nothing.
 */
using UnityEngine;

public class CharacterPosition : MonoBehaviour
{
    public Character character;

    void Awake()
    {
        if (character == Character.FireBoy)
        {
            GameObject.FindGameObjectWithTag("FireBoy").transform.position = transform.position;
        }
        if (character == Character.WaterGirl)
        {
            GameObject.FindGameObjectWithTag("WaterGirl").transform.position = transform.position;
        }
    }
}
