/*
 * Tracks the player's health between zero and maxHealth and reports every change through
 * OnHealthChanged. Damage records when it happened, and each frame Update refills health at
 * healRate per second once healDelay seconds pass without a hit. Reaching zero raises OnPlayerDied
 * and calls the game manager's game over once per death, and only RestoreFullHealth brings the
 * player back. A one-pixel texture in the vignette color is made in Awake and destroyed in
 * OnDestroy.
 */
using UnityEngine;
using System;

namespace Project.Player
{
    /// <summary>
    /// Manages player health, regeneration and the blood vignette texture.
    /// </summary>
    [DisallowMultipleComponent]
    public class PlayerHealth : MonoBehaviour
    {
        [Header("Health Settings")]
        [SerializeField] private float maxHealth = 100f;
        [Tooltip("Hasar almadiktan kac saniye sonra can yenilenmeye baslar?")]
        [SerializeField] private float healDelay = 3.5f;
        [Tooltip("Saniyede yenilenen can miktari.")]
        [SerializeField] private float healRate = 25f;

        [Header("Damage Screen Feedback")]
        [SerializeField] private Color bloodVignetteColor = new Color(0.8f, 0.05f, 0.05f, 0.6f);

        private float currentHealth;
        /// <summary>
        /// Starts far in the past, so the regeneration check never waits on a hit that did not
        /// happen.
        /// </summary>
        private float lastDamageTime = -999f;
        private bool isDead = false;
        private Texture2D bloodTexture;

        public event Action<float> OnHealthChanged;
        public event Action OnPlayerDied;

        public float CurrentHealth => currentHealth;
        public float MaxHealth => maxHealth;
        public bool IsDead => isDead;

        private void Awake()
        {
            currentHealth = maxHealth;
            CreateBloodTexture();
        }

        private void Update()
        {
            HandleHealthRegeneration();
        }

        public void TakeDamage(float amount)
        {
            // Hits after death and amounts of zero or less are ignored, so healing cannot come in
            // through this method.
            if (isDead || amount <= 0f) return;

            // Clamped at zero; for example, 30 health taking 45 damage ends at 0 and goes on to
            // Die.
            currentHealth = Mathf.Max(0f, currentHealth - amount);
            lastDamageTime = Time.time;

            OnHealthChanged?.Invoke(currentHealth);

            Debug.Log($"<color=#ff4444>[PLAYER HIT]</color> Alinan Hasar: {amount} | Kalan Can: {currentHealth:F0}/{maxHealth:F0}");

            if (currentHealth <= 0f)
            {
                Die();
            }
        }

        public void RestoreFullHealth()
        {
            // Also clears the dead flag, so TakeDamage and regeneration work again.
            isDead = false;
            currentHealth = maxHealth;
            OnHealthChanged?.Invoke(currentHealth);
        }

        private void HandleHealthRegeneration()
        {
            if (isDead || currentHealth >= maxHealth) return;

            // Can yenilenmesi icin son hasardan itibaren bekleme suresi gecmesini bekle
            if (Time.time - lastDamageTime >= healDelay)
            {
                // MoveTowards stops exactly at maxHealth; at healRate 25 and a 0.02 s frame,
                // health rises by 0.5, and the event fires on each such frame.
                currentHealth = Mathf.MoveTowards(currentHealth, maxHealth, healRate * Time.deltaTime);
                OnHealthChanged?.Invoke(currentHealth);
            }
        }

        private void Die()
        {
            // Guards against a second death, so OnPlayerDied and the game over fire only once
            // until health is restored.
            if (isDead) return;
            isDead = true;

            Debug.LogError("<color=red><b>[PLAYER KILLED] Oyuncu yaratik tarafindan olduruldu!</b></color>");
            OnPlayerDied?.Invoke();

            if (Core.GameManager.Instance != null)
            {
                Core.GameManager.Instance.TriggerGameOver("Yaratik saldirisi sonucu olum.");
            }
        }

        private void CreateBloodTexture()
        {
            bloodTexture = new Texture2D(1, 1);
            bloodTexture.SetPixel(0, 0, bloodVignetteColor);
            bloodTexture.Apply();
        }

        private void OnDestroy()
        {
            if (bloodTexture != null)
            {
                Destroy(bloodTexture);
            }
        }
    }
}
