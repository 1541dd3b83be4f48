using UnityEngine;

/// <summary>
/// Tints all preview sprites together to show whether a placement spot is valid.
/// </summary>
public class PreviewHolder : MonoBehaviour
{
    public SpriteRenderer[] sprites;

    public void ChangeColor(Color c)
    {
        foreach(SpriteRenderer sprite in sprites)
        {
            sprite.color = c;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
