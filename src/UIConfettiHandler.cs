/*
 * Plays celebration particle effects on demand, either at once, after a delay in seconds, or as a
 * looping effect.
 */
using GarnoNo;
using UnityEngine;

public class UIConfettiHandler : RGMonoBehaviour
{
    [SerializeField]
    private ParticleSystem confettiParticles;
    [SerializeField]
    private ParticleSystem glowParticles;
    [SerializeField]
    private ParticleSystem glowParticles2;
    [SerializeField]
    private ParticleSystem ballParticles;
    [SerializeField]
    private ParticleSystem loopingConfetti;

    public void PlayConfetti()
    {
        // Unassigned systems are skipped, so any subset of these four can be wired up.
        if (confettiParticles != null) confettiParticles.Play();
        if (glowParticles != null) glowParticles.Play();
        if (glowParticles2 != null) glowParticles2.Play();
        if (ballParticles != null) ballParticles.Play();
    }

    public void PlayConfetti(float delay) => Invoke(nameof(PlayConfetti), delay);

    public void StartLoopingParticles()
    {
        // Has no null check, so loopingConfetti must be assigned.
        loopingConfetti.Play();
    }
}
