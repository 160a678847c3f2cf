/*
 * Inspector test bench with serialized fields of common Unity and UI types. Its three buttons,
 * usable only in Play Mode, log a string-extension result, sample weighted random choices and
 * shake the camera through GameController.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Sirenix.OdinInspector;

[DisallowMultipleComponent]
public class Demo : MonoBehaviour
{
    [SerializeField] private bool _testBool;
    [SerializeField] private int _testInt;
    [SerializeField] private float _testFloat;
    [SerializeField] private string _testString;
    [SerializeField] private Vector2 _testVector2;
    [SerializeField] private Vector3 _testVector3;
    [SerializeField] private GameObject _testGameObject;
    [SerializeField] private GameObject _testPrefab;
    [SerializeField] private Transform _testTransform;
    [SerializeField] private RectTransform _testRectTransform;
    [SerializeField] private Image _testImage;
    [SerializeField] private Button _testButton;
    [SerializeField] private ScrollRect _testScrollRect;
    [SerializeField] private Scrollbar _testScrollbar;
    [SerializeField] private Slider _testSlider;
    [SerializeField] private TextMeshProUGUI _testTextMeshProUGUI;

    private void Awake()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Odin's DisableInEditorMode makes each of these buttons clickable only in Play Mode.
    /// </summary>
    [DisableInEditorMode]
    [Button("First Demo Method")]
    public void FirstDemoMethod()
    {
        string testString = "demoooo";
        testString = testString.RemoveEverythingAfterFirst("o");
        Debug.Log(testString);
    }

    [DisableInEditorMode]
    [Button("Second Demo Method")]
    public void SecondDemoMethod()
    {
        // Three weights summing to 1.0, one per enemy tier; a returned choice of i logs the label
        // for index i of this array.
        float[] weightsArray = new float[] { 0.58f, 0.36f, 0.06f };
    
        // Draws 100 samples; a returned index outside 0–2 would log nothing.
        for (int i = 0; i < 100; i++)
        {
            int randomChoice = RandomExtension.FitnessProportionateSelection(weightsArray);
    
            if (randomChoice == 0)
            {
                Debug.Log("Weak Enemy");
            }
            else if (randomChoice == 1)
            {
                Debug.Log("Medium Enemy");
            }
            else if (randomChoice == 2)
            {
                Debug.Log("Hard Enemy");
            }
        }
    }

    [DisableInEditorMode]
    [Button("Third Demo Method")]
    public void ThirdDemoMethod()
    {
        float duration = 0.3f;
        float strength = 0.25f;
        int vibrato = 15;
        float randomness = 90f;
    
        // A second press while a shake is still running is ignored, because ShakeCamera returns
        // early while its flag is set.
        GameController.Instance.ShakeCamera(duration, strength, vibrato, randomness);
    }
}
