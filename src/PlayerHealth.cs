/*
 * Shows player health as UI icons. Each hit shrinks the icon at the current health index and
 * lowers the count. Restoring health resets the count and regrows every icon.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

[DisallowMultipleComponent]
public class PlayerHealth : MonoBehaviour
{
    [SerializeField] private List<RectTransform> _playerHealthRectTransforms;
    private int _playerHealth = 2;

    public void TakeDamage()
    {
        // With health 2, a hit shrinks index 2 and health becomes 1, then index 1 and 0, so the
        // list needs at least three entries. At 0, index 0 is set to scale zero at once.
        if (_playerHealth > 0)
        {
            _playerHealthRectTransforms[_playerHealth].DOScale(0, 0.3f);
            _playerHealth--;
        }
        else
        {
            _playerHealthRectTransforms[0].localScale = Vector3.zero;
        }
    }

    public void RestoreHealth()
    {
        _playerHealth = 2;

        for (int i = 0; i < _playerHealthRectTransforms.Count; i++)
        {
            // Killing a running shrink first keeps it from fighting the zero-duration regrow.
            _playerHealthRectTransforms[i].DOKill();
            _playerHealthRectTransforms[i].DOScale(1, 0);
        }
    }
}
