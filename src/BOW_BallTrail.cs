/*
 * Draws a fading ribbon mesh behind the moving object, built from sampled points ("sections") that
 * age out after a lifetime. LateUpdate walks the transform along the path between last frame's
 * pose and this frame's pose, and IterateTrail records a new newest point at each sub-step.
 * UpdateTrail then moves the lifetime toward its target, drops points older than that lifetime and
 * rebuilds the whole mesh. StartTrail, StopTrail and ClearTrail change only the target lifetime
 * and its fade speed, so a trail records points only while its lifetime is above zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class BOW_BallTrail : MonoBehaviour
{
    public Material material;
    public bool faceCamera;
    public float[] widthArray;
    public Color[] colorArray;

    Mesh trailMesh;
    Material trailMaterial;

    public float minDistance = 0.1f;

    /// <summary>
    /// Newest point is at index 0 and oldest at the end, so expiry removes from the tail.
    /// </summary>
    List<TrailSection> sections = new List<TrailSection>();
    /// <summary>
    /// Seconds a point survives; eased toward targetLifeTime at timeTransitionSpeed seconds of
    /// lifetime per second.
    /// </summary>
    float lifeTime = 0.8f;
    float targetLifeTime = 0.8f;
    float timeTransitionSpeed = 1f;
    float animationIncrement = 0.003f;

    Vector3 lastEulerAngles = Vector3.zero;
    Vector3 lastPosition = Vector3.zero;

    void Awake()
    {
        MeshFilter meshFilter = (MeshFilter) gameObject.AddComponent(typeof(MeshFilter));
        trailMesh = meshFilter.mesh;
        MeshRenderer meshRenderer = (MeshRenderer) gameObject.AddComponent(typeof(MeshRenderer));
        meshRenderer.castShadows = false;
        meshRenderer.receiveShadows = false;
        // The renderer gets its own copy of the assigned material, so SetTrailColor tints only
        // this trail; material must be set before Awake runs.
        trailMaterial = new Material(material);
        meshRenderer.material = trailMaterial;
    }

    void Start()
    {
        lastPosition = transform.position;
        lastEulerAngles = transform.eulerAngles;
    }

    public void StartTrail(float trailTime, float fadeInTime)
    {
        targetLifeTime = trailTime;

        if (fadeInTime != 0) {
            // Picks a speed that covers the gap in exactly fadeInTime, e.g. lifetime 0 to 0.8 over
            // 0.4 s gives 2 per second.
            timeTransitionSpeed = Mathf.Abs(targetLifeTime - lifeTime) / fadeInTime;
        } else {
            lifeTime = targetLifeTime;
        }
    }

    public void StopTrail(float fadeOutTime)
    {
        targetLifeTime = 0;

        if (fadeOutTime != 0) {
            // Lifetime shrinks to zero over fadeOutTime, so points expire progressively rather
            // than at once.
            timeTransitionSpeed = lifeTime / fadeOutTime;
        } else {
            ClearTrail();
        }
    }

    public void ClearTrail()
    {
        targetLifeTime = 0;
        lifeTime = 0;
        trailMesh.Clear();
        sections.Clear();
    }

    public void SetAnimationSampleRate(int samplesPerSecond)
    {
        // Zero means one sample per frame, because LateUpdate falls back to the frame time; 100
        // samples per second gives a step of 0.01 s.
        if (samplesPerSecond == 0) {
            animationIncrement = 0;
        } else {
            animationIncrement = 1f / samplesPerSecond;
        }
    }

    public void SetTrailColor(Color color)
    {
        trailMaterial.SetColor("_TintColor", color);
    }

    public void IterateTrail(float iterateTime)
    {
        if (lifeTime == 0) {
            return;
        }

        // Only adds a point once the object has moved farther than minDistance from the newest
        // one; squared lengths avoid a square root.
        if (sections.Count == 0 || (sections[0].point - transform.position).sqrMagnitude > minDistance * minDistance) {
            TrailSection section = new TrailSection();
            section.point = transform.position;
            section.time = iterateTime;
            section.upDir = transform.up;
            sections.Insert(0, section);
        }
    }

    public void UpdateTrail(float currentTime, float deltaTime)
    {
        trailMesh.Clear();

        // Moves lifetime toward the target in either direction and clamps so it never overshoots.
        if (lifeTime > targetLifeTime) {
            lifeTime -= deltaTime * timeTransitionSpeed;
            if (lifeTime < targetLifeTime) {
                lifeTime = targetLifeTime;
            }
        } else if (lifeTime < targetLifeTime) {
            lifeTime += deltaTime * timeTransitionSpeed;
            if (lifeTime > targetLifeTime) {
                lifeTime = targetLifeTime;
            }
        }

        while(sections.Count > 0 && currentTime > sections[sections.Count - 1].time + lifeTime) {
            sections.RemoveAt(sections.Count - 1);
        }

        // A ribbon needs at least two points to form a quad.
        if (sections.Count < 2 || lifeTime == 0) {
            return;
        }

        Vector3[] vertices = new Vector3[sections.Count * 2];
        Color[] colors = new Color[sections.Count * 2];
        Vector2[] uvs = new Vector2[sections.Count * 2];

        for (int i = 0; i < sections.Count; i++) {
            TrailSection section = sections[i];

            float time = 0;
            if (i != 0) {
                // Normalized age from 0 (new) to 1 (expired); the newest point is pinned to 0 so
                // the head of the trail keeps its full width and colour.
                time = Mathf.Clamp01((currentTime - section.time) / lifeTime);
            }

            float normWidth = 0;
            if (widthArray.Length == 0) {
                normWidth = 1;
            } else if (widthArray.Length == 1) {
                normWidth = widthArray[0];
            } else if (widthArray.Length == 2) {
                normWidth = Mathf.Lerp(widthArray[0], widthArray[1], time);
            } else {
                // Piecewise-linear lookup: with 3 widths and time 0.75, p is 1.5, so the width is
                // halfway between entries 1 and 2.
                float p = time * (widthArray.Length - 1);
                // At time 1 p lands on the last entry, and reading index + 1 would go past the
                // end, so the last value is used directly.
                if (p == widthArray.Length - 1) {
                    normWidth = widthArray[widthArray.Length - 1];
                } else {
                    int index = (int) Mathf.Floor(p);
                    float t = p - index;
                    normWidth = Mathf.Lerp(widthArray[index], widthArray[index + 1], t);
                }
            }

            Vector3 sideDir = Vector3.zero;
            if (faceCamera) {
                Vector3 cameraPos = Camera.main.transform.position;
                // The last point has no successor, so it reuses the segment from its predecessor
                // to get a direction.
                Vector3 p0 = (i == sections.Count - 1) ? sections[i - 1].point : section.point;
                Vector3 p1 = (i == sections.Count - 1) ? section.point : sections[i + 1].point;
                Vector3 lateralDir = p1 - p0;
                Vector3 viewDir = cameraPos - section.point;
                // Perpendicular to both the path and the view line, so the ribbon turns its flat
                // side toward the camera.
                sideDir = Vector3.Cross(lateralDir, viewDir).normalized;
            } else {
                sideDir = section.upDir;
            }

            // The mesh is drawn with this object's transform, so world-space points must be
            // converted to local space.
            vertices[i*2 + 0] = transform.InverseTransformPoint(section.point - sideDir * normWidth * 0.5f);
            vertices[i*2 + 1] = transform.InverseTransformPoint(section.point + sideDir * normWidth * 0.5f);

            uvs[i*2 + 0] = new Vector2(time, 0);
            uvs[i*2 + 1] = new Vector2(time, 1);

            Color color = Color.white;
            if (colorArray.Length == 0) {
                // Without colours the trail fades from white to fully transparent with age; a
                // single colour fades to transparent the same way.
                color = Color.Lerp(Color.white, Color.clear, time);
            } else if (colorArray.Length == 1) {
                color = Color.Lerp(colorArray[0], Color.clear, time);
            } else if (colorArray.Length == 2) {
                color = Color.Lerp(colorArray[0], colorArray[1], time);
            } else {
                float p = time * (colorArray.Length - 1);
                if (p == colorArray.Length - 1) {
                    color = colorArray[colorArray.Length - 1];
                } else {
                    int index = (int) Mathf.Floor(p);
                    float t = p - index;
                    color = Color.Lerp(colorArray[index], colorArray[index + 1], t);
                }
            }

            colors[i*2 + 0] = color;
            colors[i*2 + 1] = color;
        }

        int[] tri = new int[(sections.Count - 1) * 2 * 3];
        for (int i = 0; i < tri.Length / 6; i++) {

            // Each pair of consecutive points forms a quad of two triangles, e.g. for i = 0,
            // vertices 0,1,2 and 2,1,3.
            tri[i*6 + 0] = i*2 + 0;
            tri[i*6 + 1] = i*2 + 1;
            tri[i*6 + 2] = i*2 + 2;

            tri[i*6 + 3] = i*2 + 2;
            tri[i*6 + 4] = i*2 + 1;
            tri[i*6 + 5] = i*2 + 3;
        }

        trailMesh.vertices = vertices;
        trailMesh.colors = colors;
        trailMesh.uv = uvs;
        trailMesh.triangles = tri;
    }

    void LateUpdate()
    {
        // Capping the step at 0.033 s bounds the number of sub-samples after a long frame.
        float deltaTime = Mathf.Clamp(Time.deltaTime, 0, 0.033f);
        if (deltaTime > 0) {
            Vector3 eulerAngles = transform.eulerAngles;
            Vector3 position = transform.position;

            float last = 0;
            float increment = animationIncrement;
            if (increment == 0) {
                increment = deltaTime;
            }

            // Steps through the frame at the increment, e.g. 0.003 s over 0.033 s gives 11
            // samples, each with an interpolated pose and timestamp.
            while(last < deltaTime) {
                last += increment;

                float time = last / deltaTime;

                transform.eulerAngles = new Vector3( Mathf.LerpAngle(lastEulerAngles.x, eulerAngles.x, time),
                                                     Mathf.LerpAngle(lastEulerAngles.y, eulerAngles.y, time),
                                                     Mathf.LerpAngle(lastEulerAngles.z, eulerAngles.z, time)
                                                    );

                transform.position = Vector3.Lerp(lastPosition, position, time);

                IterateTrail(Time.time - deltaTime + last);
            }

            // Restores the real pose after the sub-sampling moved the transform.
            transform.position = position;
            transform.eulerAngles = eulerAngles;
            lastPosition = position;
            lastEulerAngles = eulerAngles;

            UpdateTrail(Time.time, deltaTime);
        }
    }
}
