/*
 * Eases the player toward the last touched or clicked point, tinted by the colour that
 * GameController passes to SetColor. When it meets an enemy, it spawns an explosion in its own
 * colour, plays the death sound unless muted, shakes the camera and calls GameOver.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    [SerializeField]
    private float lerpSpeed;
    [SerializeField]
    private ParticleSystem particleTrail;
    private Vector3 newPos;


    [Header("Explosion")]
    [SerializeField]
    private GameObject explosionPrefab;
    [SerializeField]
    private AudioClip deathAudio;

    GameController gc;

    private CameraShake cameraShake;

    void Start()
    {
        gc = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        cameraShake = Camera.main.GetComponent<CameraShake>();
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            // Touch and mouse positions are converted from screen pixels into world space.
            newPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
        }

        // The mouse is checked second, so it wins over touch in the same frame; with no input,
        // newPos keeps its last value and the ship keeps easing toward it.
        if (Input.GetMouseButton(0))
        {
            newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        // z is forced to 0 so the ship stays on the game plane whatever depth the conversion
        // returned.
        newPos.z = 0;
        // Each frame closes the fraction lerpSpeed × deltaTime of the remaining gap, so the ship
        // slows as it nears the target.
        transform.position = Vector3.Lerp(transform.position, newPos, lerpSpeed * Time.deltaTime);
    }

    public void SetColor(Color _color)
    {
        GetComponent<SpriteRenderer>().color = _color;
        // The trail's particles take the same colour as the sprite.
        var _trail = particleTrail.main;
        _trail.startColor = _color;
    }

    // Collision with Enemy
    void OnTriggerEnter2D(Collider2D coll)
    {
        // Collide with Enemy
        if (coll.tag == "Enemy")
        {
            // Instantiate Explosion Prefab and play audio
            GameObject _clone = Instantiate(explosionPrefab, transform.position, Quaternion.identity);
            if (!gc.isMuted)
            {
                AudioSource _audio = _clone.GetComponent<AudioSource>();
                _audio.volume = 1;
                _audio.PlayOneShot(deathAudio);
            }

            // Sets explosion color to rocket color
            var _explosionColor = _clone.GetComponent<ParticleSystem>().main;
            _explosionColor.startColor = GetComponent<SpriteRenderer>().color;

            // The game ends last, after the explosion has used the player's current colour and
            // position.
            cameraShake.SetShake(0.1f);

            // Gameover
            gc.GameOver();

        }
    }

}
