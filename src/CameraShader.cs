/*
 * Draws each camera frame through a material built lazily from the assigned shader. Awake, and
 * inspector edits during play, push the shader and fade flag to the material. The blend value is
 * clamped, sent to the material each frame, and OnRenderImage blits source to destination through
 * it.
 */
using UnityEngine;

public class CameraShader : MonoBehaviour
{
    public UnityEngine.Shader _shader;

    [UnityEngine.Range(0.0f, 1.0f)]
    public float _value;

    [UnityEngine.Range(0, 2)]
    public int _fadeColor = 2;

    Material _material;

    private UnityEngine.Material material
    {
        get
        {
            // The material is built on first access, so any property used before Awake still
            // creates it from _shader.
            return _material ?? (_material = new UnityEngine.Material(_shader));
        }
    }
    void Awake()
    {
        Init();
    }
    public UnityEngine.Shader shader
    {
        set
        {
            // Keeps the inspector field in step with the material's shader.
            material.shader = this._shader = value;
        }
        get
        {
            return material.shader;
        }
    }

    public int fadeToBgColor
    {
        set
        {
            material.SetInt("fadeToBackgroundColour", value);
        }
        get
        {
            return material.GetInt("fadeToBackgroundColour");
        }
    }

    public Color bgColor
    {
        set
        {
            material.SetColor("backgroundColour", value);
        }
        get
        {
            return material.GetColor("backgroundColour");
        }
    }

    void Init()
    {
        this.shader = this._shader;
        this.fadeToBgColor = this._fadeColor;
    }

    void OnValidate()
    {
        if (UnityEngine.Application.isPlaying)
        {
            Init();
        }
    }
    public float value
    {
        set
        {
            // Clamped to 0–1, so 1.5 becomes 1, then sent to the material at once.
            this._value = Mathf.Clamp(value, 0.0f, 1.0f);
            Update();
        }
        get
        {
            return _value;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Skipped when the current shader has no "value" property.
        if (material.HasProperty("value"))
        {
            material.SetFloat("value", this._value);
        }
    }
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        source.wrapMode = TextureWrapMode.Repeat;
        Graphics.Blit(source, destination, material);
    }
}
