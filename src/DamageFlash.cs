using UnityEngine;

/// <summary>
/// Sits on a sprite object; Flash tints its SpriteRenderer for flash_time seconds, then restores the
/// colour it had on Awake.
/// </summary>
public class DamageFlash : MonoBehaviour
{
    [SerializeField] private Color flash_color = Color.red;
    [SerializeField] private float flash_time = 0.1f;

    private SpriteRenderer sr;
    private Color original_color;
    private float flash_timer;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        original_color = sr.color;
    }

    private void Update()
    {
        if (flash_timer > 0)
        {
            flash_timer -= Time.deltaTime;
            if (flash_timer <= 0)
            {
                sr.color = original_color;
            }
        }
    }

    public void Flash()
    {
        sr.color = flash_color;
        flash_timer = flash_time;
    }
}
