/*
 * Moves a thrown snowball along a short arc, plays its throw sound on spawn and removes it after
 * three seconds.
 */
using UnityEngine;

public class Snowball : MonoBehaviour
{
    Vector3 dir;
    public AudioClip throwSound;
    float yVelocity = 2;
    float speed = 15;

    void Start()
    {
        // The direction is captured once, so the spin applied in Update never bends the path.
        dir = transform.forward;
        GameManager.instance.CreateSound(throwSound, transform.position, 160f, 180, 1f, 20f);
        Destroy(gameObject, 3);
    }

    void Update()
    {
        // Vertical speed starts at 2 and falls by 5 per second, so the ball peaks after 0.4 s.
        yVelocity -= Time.deltaTime * 5;
        transform.position += new Vector3(dir.x * speed, yVelocity, dir.z * speed) * Time.deltaTime;
        transform.Rotate(Vector3.one * Time.deltaTime * 100);
    }
}
