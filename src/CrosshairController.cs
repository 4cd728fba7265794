using UnityEngine;
using UnityEngine.UI;

public class CrosshairController : MonoBehaviour
{
    public RectTransform[] crosshairParts;

    // Start is called before the first frame update
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    public void SetCrosshairSpread(float spread)
    {
        crosshairParts[0].localPosition = new Vector2(0, 3 + spread);
        crosshairParts[1].localPosition = new Vector2(3 + spread, 0);
        crosshairParts[2].localPosition = new Vector2(0, -3 - spread);
        crosshairParts[3].localPosition = new Vector2(-3 - spread, 0);
    }
}
