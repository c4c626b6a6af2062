/*
 * Keeps a static handle to the live ButtonParticles object and looks up a particle system for a
 * button. The lookup walks the configured emitter list in order and returns the first entry whose
 * type and slide kind match. It returns the normal or magnatized system of that entry, or null
 * when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonParticles : MonoBehaviour
{
    private static ButtonParticles instance = null;
    public static ButtonParticles Instance
    {
        get
        {
            return instance;
        }
    }

    public ParticleSystem missEmitter;

    public List<ButtonParticleEmitter> particleEmitters = new List<ButtonParticleEmitter>();
    
    private void Start()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        // Clearing only when the handle still points here stops an older object's destruction from
        // wiping a newer one that registered in its own Start.
        if (instance == this)
        {
            instance = null;
        }
    }

    public ParticleSystem GetParticleSystemForButton(Button.ButtonType buttonType, bool magnatized, int slideCycleAmount = 1)
    {
        foreach (ButtonParticleEmitter matcher in particleEmitters)
        {
            if (matcher.buttonType != buttonType)
            {
                continue;
            }

            // Slide amounts fall into two groups: exactly 1, and above 1. A request for 3
            // therefore matches an entry of 2 or 5, and a request of 0 or less matches any entry
            // of the type.
            if (slideCycleAmount == 1 && matcher.slideCycleAmount != 1)
            {
                continue;
            }

            if (slideCycleAmount > 1 && matcher.slideCycleAmount == 1)
            {
                continue;
            }

            if (!magnatized)
            {
                return matcher.particleSystem;
            }
            else
            {
                return matcher.magnatizedParticleSystem;
            }
        }

        return null;
    }

    [System.Serializable]
	public class ButtonParticleEmitter
    {
        public Button.ButtonType buttonType;
        public ParticleSystem particleSystem;
        public ParticleSystem magnatizedParticleSystem;
        public int slideCycleAmount = 1;
    }
}
