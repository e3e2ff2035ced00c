/*
 * Each rocket turns toward the object tagged Player and flies along its local up axis, at speeds
 * picked at random once in Start. When two rockets touch, each one runs its own trigger handler.
 * It adds score, spawns a coloured explosion, plays a sound and shakes the camera, but only if it
 * is on screen, and then removes itself. Touching the player only spawns an explosion and removes
 * the rocket. Score and mute state come from the GameController, and the shake goes through the
 * CameraShake on the main camera.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    [SerializeField]
    private float rotationOffset = -90;

    [SerializeField]
    private int deathValue = 1;

    [SerializeField]
    private float movementSpeed;
    [SerializeField]
    private float rotateSpeed;

    [Header("Start Values")]
    [SerializeField]
    private float minMovSpeed = 1f;
    [SerializeField]
    private float maxMovSpeed = 2f;
    [SerializeField]
    private float minRotSpeed = 1f;
    [SerializeField]
    private float maxRotSpeed = 2f;

    private Transform target;

    private GameController gc;

    [Header("Explosion")]
    [SerializeField]
    public GameObject explosionPrefab;
    [SerializeField]
    private AudioClip deathAudio;

    private CameraShake cameraShake;


    void Start()
    {
        target = GameObject.FindGameObjectWithTag("Player").transform;

        // A max of zero keeps the serialized speed, so a rocket's speed can be fixed in the
        // Inspector.
        if (maxMovSpeed != 0)
            movementSpeed = Random.Range(minMovSpeed, maxMovSpeed);

        if (maxRotSpeed != 0)
            rotateSpeed = Random.Range(minRotSpeed, maxRotSpeed);

        // These lookups need a tagged GameController and a CameraShake on the main camera to exist
        // when the rocket starts.
        gc = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        cameraShake = Camera.main.GetComponent<CameraShake>();
    }

    void Update()
    {

        // Creates angle between enemy rocket and player
        Vector3 _direction;
        _direction.x = target.position.x - transform.position.x;
        _direction.y = target.position.y - transform.position.y;
        // Atan2 returns the angle of the line to the player, measured from the +x axis: a player
        // straight to the right gives 0 and straight above gives 90.
        float _angle = Mathf.Atan2(_direction.y, _direction.x) * 180 / Mathf.PI; // Atan uses radians, converting to degrees
        // The offset turns the sprite's up axis toward the player, because Translate moves along
        // up: with -90, a player to the right yields a z rotation of -90, so up points along +x.
        Quaternion _rotate = Quaternion.Euler(new Vector3(0, 0, _angle + rotationOffset)); // point in the desired direction
        // Lerp closes a fraction of the remaining turn each frame: with rotateSpeed 2 at 60 frames
        // per second, t is about 0.033, so slow rockets swing wide and can be dodged.
        transform.rotation = Quaternion.Lerp(transform.rotation, _rotate, rotateSpeed * Time.deltaTime);

        // Moves Enemy forward
        transform.Translate(Vector3.up * movementSpeed * Time.deltaTime);
    }

    // Destroys Instances 
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (coll.tag == "Enemy")
        {
            // Checks if colliding object is inside the screen.
            if (IsInsideScreen())
            {
                // Increases score & creates explosion.
                gc.AddScore(deathValue);
                // The explosion is spawned at this rocket's position, and its AudioSource and
                // ParticleSystem are set up below.
                GameObject _clone = Instantiate(explosionPrefab, transform.position, Quaternion.identity);

                // Sound explosion
                if (!gc.isMuted)
                {
                    AudioSource _audio = _clone.GetComponent<AudioSource>();
                    _audio.volume = 1;
                    _audio.PlayOneShot(deathAudio);
                }

                // Sets explosion color to rocket color
                var _explosionColor = _clone.GetComponent<ParticleSystem>().main;
                _explosionColor.startColor = GetComponent<SpriteRenderer>().color;

                cameraShake.SetShake(0.1f);
            }
            // The rocket is removed whether or not it was on screen, so collisions off screen
            // clear enemies without scoring.
            Destroy(gameObject);
        }
        else if (coll.tag == "Player")
        {
            // Sets explosion color to rocket color
            var _explosionColor = Instantiate(explosionPrefab, transform.position, Quaternion.identity).GetComponent<ParticleSystem>().main;
            // Colliding with the player gives no score and no sound here, because Player's own
            // trigger handler plays the explosion and ends the game.
            _explosionColor.startColor = GetComponent<SpriteRenderer>().color;

            Destroy(gameObject);
        }

    }

    // Returns if object is inside screen
    private bool IsInsideScreen()
    {
        // WorldToScreenPoint gives pixel coordinates, with the origin at the bottom left of the
        // screen.
        Vector2 _position = Camera.main.WorldToScreenPoint(transform.position); // Position

        // The bounds are strict, so a rocket exactly on an edge counts as outside, and so do the
        // enemies spawned 500 pixels beyond the screen.
        if (_position.x > 0 && _position.x < Screen.width && _position.y > 0 && _position.y < Screen.height)
            return true;
        return false;
    }
}
