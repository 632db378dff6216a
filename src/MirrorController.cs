using UnityEngine;
using UnityEngine.UI;

public class MirrorController : MonoBehaviour {

    public Image image;

    public Deformable deformable;

    public float InterpolationValue = 10;
    // Use this for initialization
    void Start () {
	
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        // The overlay starts fully transparent.
        image.color = new Color(1, 1, 1, 0);

    }
	
	// Update is called once per frame
	void Update () {

        if (deformable != null)
        {
            Color initialColor = image.color;
            // Damage is used directly as alpha, so it is expected to be in 0–1.
            Color targetColor = new Color(1, 1, 1, deformable.Damage);

            image.color = Color.Lerp(initialColor, targetColor, InterpolationValue * Time.deltaTime);

            // Once alpha reaches 1 (the easing only comes within a float step of it), the overlay
            // goes clear and the script disables itself, so it stops following damage.
            if (Mathf.Approximately(image.color.a, 1))
            {
                image.color = new Color(1, 1, 1, 0);
                enabled = false;
            }

        }

	}
}
