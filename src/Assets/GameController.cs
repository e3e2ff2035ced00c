/*
 * Runs the game loop and the menus. Update shows the player only while isDead is false and adds
 * one enemy per frame until the count reaches maxEnemies. Every 10 points it raises the cap and
 * picks a new random colour palette. Enemy and Player report score and deaths back through
 * AddScore and GameOver. Menu buttons call PlayGame, Retry, ReturnMenu and the toggles, which set
 * Animator parameters. The best score is kept in PlayerPrefs under "highscore", and UpdateColors
 * spreads the palette to tagged GUI, the camera background and the player.
 */
using UnityEngine;
using TMPro;

public class GameController : MonoBehaviour
{
    [Header("Game Color")]
    [SerializeField]
    private float gameColorDarkener = 0.3f;


    [Header("Settings")]
    public bool isMuted;

    [Header("GUI_Animator")]
    public Animator anim;
    public bool isDead = true;

    [Header("GUI_Menu")]
    [SerializeField]
    private TMP_Text highscoreText;
    [SerializeField]
    private TMP_Text infoText;

    [Header("GUI_InGame")]
    [SerializeField]
    private TMP_Text scoreText;

    [Header("GUI_GameOver")]
    [SerializeField]
    private TMP_Text scoreEndText;

    private Color gameColor;
    private int score;
    private int prevScore;

    private GameObject player;

    [Header("Enemy")]
    [SerializeField]
    private GameObject default_enemy;
    [SerializeField]
    private GameObject advance_enemy;
    [SerializeField]
    private int maxEnemies;
    [SerializeField]
    private int startAmount;
    private GameObject[] enemies;

    void Start()
    {
        UpdateHighscore();

        if (infoText != null)
            infoText.text = "Example Studio - V" + Application.version;


        // The player must be found before CreatePalette, because UpdateColors calls into the
        // Player component.
        player = GameObject.FindGameObjectWithTag("Player");
        CreatePalette();
        UpdateColors();
    }

    void Update()
    {
        player.SetActive(!isDead);
        // prevScore marks where the last step started: going from 0 to 10 raises maxEnemies by
        // one, and the next step comes at 20; if score jumps from 9 to 11, the next step is at 21.
        if (score - prevScore >= 10)
        {
            maxEnemies++;
            prevScore = score;
            CreatePalette();
        }


        if (!isDead)
        {
            scoreText.text = score.ToString();

            // Only one enemy spawns per frame, so a larger cap fills up over several frames.
            if (maxEnemies > enemies.Length)
            {
                // Offset off screen
                int _off = 500;

                // Spawn height
                int _enemyHeight = Random.Range(-_off, Screen.height + _off);

                // Spawn side
                int _spawnSide = -_off;
                // The integer Random.Range excludes its maximum, so this picks 0 or 1: the left
                // edge or the right edge, each 500 pixels off screen, at a height anywhere from
                // 500 below to 500 above the screen.
                switch (Random.Range(0, 2))
                {
                    case 0:
                        _spawnSide = -_off;
                        break;
                    case 1:
                        _spawnSide = Screen.width + _off;
                        break;
                }

                // Position Enemy
                Vector2 _position = Camera.main.ScreenToWorldPoint(new Vector2(_spawnSide, _enemyHeight)); // Position
                SpawnEnemy(_position);
            }
        }

        // The array is refreshed after the spawn check, so the next frame's check and GameOver
        // both work from this list.
        enemies = GameObject.FindGameObjectsWithTag("Enemy");
    }

    private void SpawnEnemy(Vector2 _position)
    {
        // Spawns different types of Enemies
        if (score >= 40)
        {
            // From 40 points onward, each spawn is equally likely to be the default or the
            // advanced enemy.
            switch (Random.Range(0, 2))
            {
                case 0:
                    Instantiate(default_enemy, _position, Quaternion.identity);
                    break;
                case 1:
                    Instantiate(advance_enemy, _position, Quaternion.identity);
                    break;
            }
        }
        else
            Instantiate(default_enemy, _position, Quaternion.identity);
    }

    public void GameOver()
    {
        isDead = true;
        anim.SetBool("IsDead", isDead);
        anim.ResetTrigger("RetryTrigger");

        // The final score is shown and saved before score, prevScore and maxEnemies are reset, so
        // SaveHighscore compares the score of the run that just ended.
        if (enemies[0] != null)
            for (int i = 0; i < enemies.Length; i++)
                Destroy(enemies[i]);

        scoreEndText.text = "Score:" + score.ToString();

        SaveHighscore();

        score = 0;
        prevScore = score;
        maxEnemies = startAmount;
    }

    public void AddScore(int _value)
    {
        score += _value;
        UpdateScore();
    }

    // Clears the score
    public void ClearScore()
    {
        SaveHighscore();
        score = 0;
    }

    // Updates the score.text GUI
    private void UpdateScore()
    {
        scoreText.text = score.ToString();
    }

    // Saves a new highscore with PlayerPrefs
    public void SaveHighscore()
    {
        // GetInt returns 0 for a missing key, so the first positive score creates the entry, while
        // a score of 0 never does.
        if (PlayerPrefs.GetInt("highscore") < score)
            PlayerPrefs.SetInt("highscore", score);

        UpdateHighscore();
    }

    // Updates the highscore.text GUI
    public void UpdateHighscore()
    {
        if (highscoreText != null)
        {
            // With no stored highscore yet, the label is left blank rather than showing zero.
            if (PlayerPrefs.HasKey("highscore"))
                highscoreText.text = "Highscore:" + PlayerPrefs.GetInt("highscore");
            else
                highscoreText.text = string.Empty;
        }
    }


    public void CreatePalette()
    {
        // Random base color
        float _r = Random.Range(0.7f, 1.1f);
        float _g = Random.Range(0.6f, 1.1f);
        // The base channels are picked as red 0.7–1.1, green 0.6–1.1 and blue 0.5–1.1, and then
        // one random channel is raised by another 0.1–0.5.
        float _b = Random.Range(0.5f, 1.1f);

        // Increase one color for color contrast
        switch (Random.Range(0, 3))
        {
            case 0:
                _r += Random.Range(0.1f, 0.5f);
                break;
            case 1:
                _g += Random.Range(0.1f, 0.5f);
                break;
            case 2:
                _b += Random.Range(0.1f, 0.5f);
                break;
        }

        // Clamp rgb values
        _r = Mathf.Clamp(_r, 0, 1);
        // Clamping caps the boosted channel: 0.9 plus 0.4 gives 1.3, which becomes 1.
        _g = Mathf.Clamp(_g, 0, 1);
        _b = Mathf.Clamp(_b, 0, 1);

        gameColor = new Color(_r, _g, _b, 100);
        UpdateColors();
    }

    // Updates tagged GUI with color
    public void UpdateColors()
    {
        GameObject[] _elements = GameObject.FindGameObjectsWithTag("GUI_Color");

        for (int i = 0; i < _elements.Length; i++)
        {
            // A tagged object can have an Image, a TMP_Text, both or neither, and each component
            // found gets the darkened colour: with a darkener of 0.3, red 1 becomes 0.3.
            if (_elements[i].GetComponent<UnityEngine.UI.Image>())
                _elements[i].GetComponent<UnityEngine.UI.Image>().color = gameColor * gameColorDarkener;

            if (_elements[i].GetComponent<TMP_Text>())
                _elements[i].GetComponent<TMP_Text>().faceColor = gameColor * gameColorDarkener;
        }


        // The background keeps the undarkened hue and brightness but only half the saturation, so
        // it stays lighter than the darkened GUI.
        float _h, _s, _v;
        Color.RGBToHSV(gameColor, out _h, out _s, out _v);
        _s *= 0.5f;

        Color _bcgColor = Color.HSVToRGB(_h, _s, _v);

        Camera.main.backgroundColor = _bcgColor;

        // The player gets the same darkened tint as the GUI.
        player.GetComponent<Player>().SetColor(gameColor * gameColorDarkener);
    }

    public Color GetGameColor()
    {
        return gameColor;
    }

    public void PlayGame()
    {
        // Setting Animations
        bool _startGame = anim.GetBool("StartGame");
        // StartGame is flipped instead of set, so every call switches the animator's menu state.
        anim.SetBool("StartGame", !_startGame);
        isDead = false;
        anim.SetBool("IsDead", isDead);

        // Setting values
        player.transform.position = new Vector2(0, 0);
        maxEnemies = startAmount;
    }

    // Mutes and unmutes sound
    public void ToggleMute()
    {
        isMuted = !isMuted;
    }

    // Animation - Toggle AboutPanel
    public void ToggleAbout()
    {
        bool _openAbout = anim.GetBool("OpenAbout");
        anim.SetBool("OpenAbout", !_openAbout);
    }

    // Quits the app
    public void Exit()
    {
        Application.Quit();
    }

    // Sets the game off from start without animation 
    public void Retry()
    {
        // Setting Animations
        isDead = false;
        anim.SetBool("IsDead", isDead);
        // Retry sets a trigger instead of toggling StartGame, so the game restarts from the
        // game-over screen without the intro animation.
        anim.SetTrigger("RetryTrigger");

        // Setting Values
        player.transform.position = new Vector2(0, 0);
        maxEnemies = startAmount;
    }

    // Exits the game from start without animation
    public void ReturnMenu()
    {
        // Setting Animations
        isDead = true;
        // Setting isDead makes Update hide the player on the next frame and stop spawning.
        anim.SetBool("StartGame", false);
        anim.SetTrigger("ReturnTrigger");
    }

    // Generic audio player -- Accesses PlayOneShot with sound effects
    public void PlaySound(AudioClip _clip)
    {
        // Needs an AudioSource on the same GameObject.
        if (!isMuted)
            GetComponent<AudioSource>().PlayOneShot(_clip);
    }
}
