[global::System.Serializable]
public partial class majs : global::UnityEngine.MonoBehaviour {
    public float scrollSpeed;
    public int Dir;
    public majs()
    {
        this.scrollSpeed = ((float)0.2f);
        this.Dir = ((int)1);
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
        float offset = global::UnityEngine.Time.time * this.scrollSpeed;
        this.renderer.material.SetTextureOffset("_MainTex", new global::UnityEngine.Vector2(((float)this.Dir) * offset, 0f));
    }

    public virtual void Main()
    {
    }
}
