using UnityEngine.UI;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Image))]
public class FakingSliders : MonoBehaviour  
{
    [SerializeField] private Slider _slider;

    private Image _image;

	// Use this for initialization
	void Awake ()
	{
	}

    void Start() 
	{
        _image = GetComponent<Image>();
    }

	// Update is called once per frame
	void Update()
	{
	    // fillAmount is clamped to 0..1, so the slider's range should be 0 to 1.
	    _image.fillAmount = _slider.value;
	}

	public void ExampleMethod()
	{
		
	}
}
