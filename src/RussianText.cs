using UnityEngine;
using TMPro;

public class RussianText : MonoBehaviour
{
    [TextArea(3, 10)]
    public string ruText;
    // Start is called before the first frame update
    void Start()
    {
        if (IO.data.ruLang)
        {
            GetComponent<TextMeshProUGUI>().fontStyle = FontStyles.Normal;
            GetComponent<TextMeshProUGUI>().text = ruText;
        }
        // Removing the component after Start makes the swap a one-time step.
        Destroy(this);
    }

   
}
