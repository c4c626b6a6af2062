/*
 * Registers three named end-cap styles with Vectrosity at start, built from the assigned materials
 * and textures, so that vector lines can refer to them by name.
 */
using UnityEngine;
using Vectrosity;

public class VectrositySetup : MonoBehaviour
{
    public Material slideMaterial;
    public Texture2D slideFrontCap;
    public Texture2D slideEndCap;

    public Material circuitboardMaterial;
    public Texture2D circuitboardTexture;

    void Start()
    {
        // This cap covers both ends of a line and uses separate front and end textures.
        VectorLine.SetEndCap(
            "SlideCap",
            EndCap.Both,
            slideMaterial,
            slideFrontCap,
            slideEndCap);

        VectorLine.SetEndCap(
            "CiruitBoardFront",
            EndCap.Front,
            circuitboardMaterial,
            circuitboardTexture);

        // This reuses the circuit-board material and texture, drawn in Mirror mode.
        VectorLine.SetEndCap(
            "CiruitBoardMirror",
            EndCap.Mirror,
            circuitboardMaterial,
            circuitboardTexture);
    }
}
