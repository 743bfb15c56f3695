[System.Serializable]
public partial class majs : UnityEngine.MonoBehaviour {
    public float scrollSpeed;
    public int Dir;
    public majs()
    {
        this.scrollSpeed = 0.2f;
        this.Dir = 1;
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
        // Offset grows with time since startup, so at the default 0.2 it reaches 1.0 (one texture
        // width) after 5 seconds.
        float offset = UnityEngine.Time.time * this.scrollSpeed;
        // Dir scales the offset, so -1 scrolls the main texture the opposite way horizontally.
        this.renderer.material.SetTextureOffset("_MainTex", new UnityEngine.Vector2(this.Dir * offset, 0f));
    }

    public virtual void Main()
    {
    }
}
