using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Persistent singleton that nudges a saved difficulty modifier toward keeping scores near a
/// target.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(SaveGameController))]
public class FairnessController : MonoBehaviour
{
    public static FairnessController Instance;

    [SerializeField] private int _targetScore;

	[SerializeField, Range(0.1f, 0.6f)] private float _maximumFairnessModifier = 0.2f;
    [SerializeField, Range(5, 15)] private int _maximumConsecutiveGames = 7;

    [Space]
	[SerializeField, ReadOnly] private int _consecutiveGamesCounter;
	/// <summary>
	/// Base step size; it is multiplied by _base raised to the streak length.
	/// </summary>
	[SerializeField, ReadOnly] private float _delta = 0.001f; // increment in reducing bias
	[SerializeField, ReadOnly] private float _base;
	private int _recentPerformanceDirection; // -1 is decreasing, +1 is increasing

    private void Awake()
    {
        // If an instance of this does not already exist with data, then set this as the instance
        // The instance will persist even when switching scenes
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        // If the instance already exists (meaning there is already a FairnessController in a previous
        // scene), then destroy this at load so that only one instance ever exists
        else
        {
            Destroy(gameObject);
            return;
        }

	    _base = CalculateBase(_maximumConsecutiveGames, _maximumFairnessModifier);
    }

    public void AdjustFairness()
    {
        // A target of zero or less turns the adjustment off.
        if (_targetScore <= 0)
        {
            return;
        }

        if (SaveGameController.Instance.SaveGameData.Score < _targetScore)
        {
            // A losing streak sign flip resets the counter to 0, so the first game after a streak
            // change gets only _delta.
            if (_consecutiveGamesCounter < 0)
            {
                _consecutiveGamesCounter = 0;
            }
            else
            {
                // Scores below target grow a positive streak and raise the modifier.
                _consecutiveGamesCounter++;
            }

            _recentPerformanceDirection = 1;
        }
        else
        {
            // Scores at or above target grow a negative streak and lower the modifier.
            if (_consecutiveGamesCounter > 0)
            {
                _consecutiveGamesCounter = 0;
            }
            else
            {
                _consecutiveGamesCounter--;
            }

            _recentPerformanceDirection = -1;
        }

        float newAlphaModifier = SaveGameController.Instance.SaveGameData.AlphaModifier;
        // Example: with _base 1.5 and a streak of 3 the change is 0.001 × 3.375 ≈ 0.0034.
        newAlphaModifier += _recentPerformanceDirection * _delta * Mathf.Pow(_base, Mathf.Abs(_consecutiveGamesCounter));

	    // The modifier is kept within 0 to _maximumFairnessModifier.
	    if (newAlphaModifier < 0)
	    {
		    newAlphaModifier = 0;
	    }
        else if (newAlphaModifier > _maximumFairnessModifier)
        {
            newAlphaModifier = _maximumFairnessModifier;
        }
        
        SaveGameController.Instance.SaveGameData.AlphaModifier = newAlphaModifier;
        SaveGameController.Instance.SaveGame();
    }

	/// <summary>
	/// Finds the smallest base, in steps of 0.1, whose powers 0..N summed times 0.001 reach the
	/// maximum modifier, so a full streak of N games can cover the whole range.
	/// </summary>
	private float CalculateBase(int maximumConsecutiveGames, float maximumFairnessModifier)
	{
		// Zero or negative game counts give base 0, which leaves only the 0.001 step for a zero
		// streak.
		if (maximumConsecutiveGames <= 0)
		{
			return 0f;
		}
		
		float tempBase = 0;
		float summation = 0;
		
		while (_delta * summation < maximumFairnessModifier)
		{
			tempBase += 0.1f;
			summation = 0;

			for (int i = maximumConsecutiveGames; i >= 0; i--)
			{
				summation += Mathf.Pow(tempBase, i);
			}
		}
		
		return tempBase;
	}
}
