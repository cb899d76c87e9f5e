/*
 * Switches the material on every listed card image to give a visual effect. Normal maps to null,
 * and ClearShader sets null directly, both giving back each Image's default material.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CardShader : MonoBehaviour
{
    public enum Type
    {
        Normal,
        GrayScale,
        OldBlue,
    }

    [SerializeField]
    private Material oldBlueShader;
    [SerializeField]
    private Material grayScaleShader;
    [SerializeField]
    private Image[] CardImages;

    private Dictionary<Type, Material> shaders = new Dictionary<Type, Material>();

    // Use this for initialization
    void Awake()
    {
        // Built in Awake, after the serialized materials are assigned; every enum value has an
        // entry, so the lookup in SetShader always finds its key.
        shaders = new Dictionary<Type, Material> {
            { Type.Normal, null},
            { Type.GrayScale, grayScaleShader},
            { Type.OldBlue, oldBlueShader},
        };
    }

    public void SetShader(Type type)
    {
        foreach (var image in CardImages)
        {
            image.material = shaders[type];
        }
    }
    public void ClearShader()
    {
        foreach (var image in CardImages)
        {
            image.material = null;
        }
    }

}
