/*
 * Tints the materials on a GameObject's renderers by combining its own colour with a modulate
 * colour inherited down the transform hierarchy. ComputedModulate walks up through parent
 * ColorModulator components, blending each level's modulate into the result from above.
 * ModulateSelf blends selfModulate with that result and writes it, with the alpha field, to each
 * renderer's shared material. Update checks the inputs every frame, in edit mode as well, and on a
 * change recolours this object and then each child reached through a chain of ColorModulator
 * components.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ColorModulator : MonoBehaviour
{
    /// <summary>
    /// MULTIPLY is the only member, and the switch in Blend maps it to ModulatorMultiply.
    /// </summary>
    public enum BlendAlgo {
        MULTIPLY
    }

    /// <summary>
    /// Its Blend returns colB unchanged and is the fallback for any algo the switch does not match.
    /// Subclasses hide Blend with new static methods, so the class named in the call decides which
    /// body runs.
    /// </summary>
    public class ModulatorAlgo {
        public static Color Blend(Color colA, Color colB) {
            return colB;
        }
    }

    private class ModulatorMultiply : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            float alpha = colA.a;
            // The division also changes colA.a to 1, so the original alpha is saved first.
            // Example: a = (0.5, 0.5, 0.5, 1) at intensity 0.5 arrives with alpha 0.5, its rgb
            // becomes 1, and times b white gives white. At alpha 0 there is nothing to divide by,
            // and the rgb is kept.
            if (colA.a > 0)
                colA /= colA.a;
            // Alpha is the saved alpha of a plus b's alpha, clamped to 0..1: a at intensity 0.5
            // with b alpha 1 gives 1.
            return new Color(
                colA[0] * colB[0],
                colA[1] * colB[1],
                colA[2] * colB[2],
                Mathf.Clamp(alpha + colB.a, 0, 1)
            );
        }
    }

    private class ModulatorAdd : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            // Channels are summed without clamping, so rgb can exceed 1.
            Color colOut = colA + colB;
            colOut.a = Mathf.Clamp(colA.a + colB.a, 0, 1);
            return colOut;
        }
    }

    private class ModulatorSubtract : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            var vecA = (Vector4) colA;
            var vecB = (Vector4) colB;
            Color colOut;
            // The order is chosen by the length of each colour as a 4-vector, alpha included:
            // a=(1,1,1,1) has length 2 and b=(0.2,0.2,0.2,1) has about 1.06, so the rgb is 0.8.
            if(vecA.magnitude > vecB.magnitude)
                colOut = colA - colB;
            else
                colOut = colB - colA;
            colOut.a = Mathf.Clamp(colA.a + colB.a, 0, 1);
            return colOut;
        }
    }

    private class ModulatorDivide : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            var vecA = (Vector4) colA;
            var vecB = (Vector4) colB;
            // Under float rules, a zero channel in b gives an infinite channel, or NaN when a's
            // channel is also zero.
            return new Color(
                colA[0] / colB[0],
                colA[1] / colB[1],
                colA[2] / colB[2],
                Mathf.Clamp(colA.a + colB.a, 0, 1)
            );
        }
    }

    private class ModulatorAverage : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            float alpha = colA.a;
            // rgb is the mean of both colours, but alpha is still the clamped sum.
            return new Color(
                (colA[0] + colB[0]) / 2,
                (colA[1] + colB[1]) / 2,
                (colA[2] + colB[2]) / 2,
                Mathf.Clamp(alpha + colB.a, 0, 1)
            );
        }
    }

    private class ModulatorScreen : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            // Per channel 1-(1-a)(1-b): 0.5 and 0.5 give 0.75.
            return new Color(
                1 - (1-colA[0]) * (1 - colB[0]),
                1 - (1-colA[1]) * (1 - colB[1]),
                1 - (1-colA[2]) * (1 - colB[2]),
                Mathf.Clamp(colA.a + colB.a, 0, 1)
            );
        }
    }

    private class ModulatorOverlay : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            float hue, sat, val;
            Color.RGBToHSV(colB, out hue, out sat, out val);
            // One branch is picked for all three channels from b's HSV value, its largest rgb
            // channel: b=(0.4,0.2,0.1) has value 0.4 and takes the doubled-product branch.
            if(val < 0.5f)
                return new Color(
                    2*colA[0]*colB[0],
                    2*colA[1]*colB[1],
                    2*colA[2]*colB[2],
                    Mathf.Clamp(colA.a + colB.a, 0, 1)
                );
            else
                return new Color(
                    1-2*(1-colA[0])*(1-colB[0]),
                    1-2*(1-colA[1])*(1-colB[1]),
                    1-2*(1-colA[2])*(1-colB[2]),
                    Mathf.Clamp(colA.a + colB.a, 0, 1)
                );
        }
    }

    /// <summary>
    /// Same arithmetic as ModulatorOverlay, switching on b's HSV value.
    /// </summary>
    private class ModulatorHardLight : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            float hue, sat, val;
            Color.RGBToHSV(colB, out hue, out sat, out val);
            if(val < 0.5f)
                return new Color(
                    2*colA[0]*colB[0],
                    2*colA[1]*colB[1],
                    2*colA[2]*colB[2],
                    Mathf.Clamp(colA.a + colB.a, 0, 1)
                );
            else
                return new Color(
                    1-2*(1-colA[0])*(1-colB[0]),
                    1-2*(1-colA[1])*(1-colB[1]),
                    1-2*(1-colA[2])*(1-colB[2]),
                    Mathf.Clamp(colA.a + colB.a, 0, 1)
                );
        }
    }

    private class ModulatorSoftLight : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            float hue, sat, val;
            Color.RGBToHSV(colB, out hue, out sat, out val);
            // A value of exactly 0.5 takes this first branch, because the test is <= and not <.
            if(val <= 0.5f)
                return new Color(
                    2*colA[0]*colB[0] + Mathf.Pow(colA[0], 2) * (1-2*colB[0]),
                    2*colA[1]*colB[1] + Mathf.Pow(colA[1], 2) * (1-2*colB[1]),
                    2*colA[2]*colB[2] + Mathf.Pow(colA[2], 2) * (1-2*colB[2]),
                    Mathf.Clamp(colA.a + colB.a, 0, 1)
                );
            else
                return new Color(
                    2*colA[0]*(1-colB[0]) + Mathf.Sqrt(colA[0]) * (2*colB[0] - 1),
                    2*colA[1]*(1-colB[1]) + Mathf.Sqrt(colA[1]) * (2*colB[1] - 1),
                    2*colA[2]*(1-colB[2]) + Mathf.Sqrt(colA[2]) * (2*colB[2] - 1),
                    Mathf.Clamp(colA.a + colB.a, 0, 1)
                );
        }
    }

    private class ModulatorGamma : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            // a is converted with Color.gamma and then multiplied with b in all four channels; the
            // alpha is replaced afterwards.
            Color colOut = colA.gamma * colB;
            colOut.a = Mathf.Clamp(colA.a + colB.a, 0, 1);
            return colOut;
        }
    }

    private class ModulatorGrayscale : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            // grayscale is a single float, so it scales every channel of b.
            Color colOut = colA.grayscale * colB;
            colOut.a = Mathf.Clamp(colA.a + colB.a, 0, 1);
            return colOut;
        }
    }

    private class ModulatorLinear : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            Color colOut = colA.linear * colB;
            colOut.a = Mathf.Clamp(colA.a + colB.a, 0, 1);
            return colOut;
        }
    }

    private class ModulatorHue : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            float hueA, satA, valA;
            Color.RGBToHSV(colA, out hueA, out satA, out valA);
            float hueB, satB, valB;
            Color.RGBToHSV(colB, out hueB, out satB, out valB);
            // Hue comes from a; saturation and value come from b.
            Color colOut = Color.HSVToRGB(hueA, satB, valB);
            colOut.a = Mathf.Clamp(colA.a + colB.a, 0, 1);
            return colOut;
        }
    }

    private class ModulatorSaturation : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            float hueA, satA, valA;
            float alpha = colA.a;
            Color.RGBToHSV(colA, out hueA, out satA, out valA);
            float hueB, satB, valB;
            Color.RGBToHSV(colB, out hueB, out satB, out valB);
            // Saturation comes from a; hue and value come from b.
            Color colOut = Color.HSVToRGB(hueB, satA, valB);
            colOut.a = Mathf.Clamp(alpha + colB.a, 0, 1);
            return colOut;
        }
    }

    private class ModulatorValue : ModulatorAlgo {
        new public static Color Blend(Color colA, Color colB) {
            float hueA, satA, valA;
            float alpha = colA.a;
            Color.RGBToHSV(colA, out hueA, out satA, out valA);
            float hueB, satB, valB;
            Color.RGBToHSV(colB, out hueB, out satB, out valB);
            // Value comes from a; hue and saturation come from b.
            Color colOut = Color.HSVToRGB(hueB, satB, valA);
            colOut.a = Mathf.Clamp(alpha + colB.a, 0, 1);
            return colOut;
        }
    }

    /// <summary>
    /// Snapshots from the last push, compared by HasChanges to decide whether Update recolours.
    /// </summary>
    private Color oldSelfModulate;
    private Color oldModulate;

    /// <summary>
    /// Public fields are serialized by Unity and edited in the Inspector; changing one triggers a
    /// push on the next Update.
    /// </summary>
    public Color selfModulate = Color.white;
    public Color modulate = Color.white;
    protected BlendAlgo modulateAlgorithm = BlendAlgo.MULTIPLY;

    private BlendAlgo oldModulateAlgorithm;

    protected BlendAlgo selfModulateAlgorithm = BlendAlgo.MULTIPLY;

    private BlendAlgo oldSelfModulateAlgorithm;

    /// <summary>
    /// Replaces whatever alpha Blend produced before the colour is written to the material.
    /// </summary>
    [Range(0,1)]
    public float alpha = 1;

    private float oldAlpha;

    [Range(0,1)]
    public float intensity = 1;

    private float oldIntensity;

    protected Color Blend(Color a, Color b, BlendAlgo algo) {
        // Intensity scales only a's alpha. Through MULTIPLY this divides a's rgb, so a lower
        // intensity brightens the tint rather than fading it; at 0 the rgb is kept as it is.
        Color target = new Color(
            a.r,
            a.g,
            a.b,
            a.a * intensity
        );

        // MULTIPLY receives the intensity-scaled target, but the fallback receives the unscaled a.
        switch(algo)
        {
            case BlendAlgo.MULTIPLY:
                return ModulatorMultiply.Blend(target, b);
            default:
                return ModulatorAlgo.Blend(a, b);
        }
    }

    public Color ComputedModulate {
        get {
            Color parentModulate = Color.white;
            // A root object has a null parent, so the ?. skips GetComponent and the chain starts
            // from white. Each call recomputes the whole chain up to the root, so the cost grows
            // with depth.
            var parentModulator = transform.parent?.GetComponent<ColorModulator>();
            if(parentModulator)
                parentModulate = parentModulator.ComputedModulate;
            return Blend(modulate, parentModulate, modulateAlgorithm);
        }
    }

    private void Awake() {
    }

    private void Start() {
    }

    /// <summary>
    /// With ExecuteInEditMode this also runs in the editor, so edits made in the Inspector are
    /// applied without entering play mode.
    /// </summary>
    private void Update() {
        if(HasChanges()) {
            oldSelfModulate = selfModulate;
            oldModulate = modulate;
            ModulateAll();
        }
    }

    private bool HasChanges() {
        if(selfModulate != oldSelfModulate)
            return true;

        if(modulate != oldModulate)
            return true;

        if(modulateAlgorithm != oldModulateAlgorithm)
            return true;

        if(selfModulateAlgorithm != oldSelfModulateAlgorithm)
            return true;

        if(alpha != oldAlpha)
            return true;

        if(intensity != oldIntensity)
            return true;

        return false;
    }

    protected void ModulateSelf() {
        // Every Renderer on this object gets the same colour. Writing sharedMaterial changes the
        // material itself, so other objects using that material change too.
        var renderers = GetComponents<Renderer>();
        foreach(var renderer in renderers) {
            // ComputedModulate is recomputed on each pass through the loop, walking up to the root
            // every time.
            Color blend = Blend(
                selfModulate,
                ComputedModulate,
                selfModulateAlgorithm
            );
            // The alpha field overrides the blended alpha, so parent and intensity alphas never
            // reach the material.
            blend.a = alpha;
            renderer.sharedMaterial.color = blend;
        }
    }

    protected void ModulateChildren() {
        int count = transform.childCount;
        // Only direct children are checked. A child without a ColorModulator ends propagation down
        // that branch, and its own descendants would not inherit either, because ComputedModulate
        // looks only at the direct parent.
        for(int i = 0; i < count; i++) {
            ColorModulator colorMod = transform.GetChild(i).GetComponent<ColorModulator>();
            if(colorMod)
                colorMod.ModulateAll();
        }
    }

    /// <summary>
    /// Self before children; each child rebuilds ComputedModulate from this object's current
    /// fields, so the order matters only for which materials update first.
    /// </summary>
    protected void ModulateAll() {
        ModulateSelf();
        ModulateChildren();
    }
}
