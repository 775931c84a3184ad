/*
 * Configures a particle system's emission rate, start size and start lifetime for one tutorial
 * highlight kind. The rate is set first, then the switch sets size and lifetime.
 * HANDCARD_RESOURCE_HAX and HERO_BUTTON have no case, so they keep whatever size and lifetime the
 * system already had.
 */
using GarbeRio.GameEngine;
using UnityEngine;

public class TutorialParticles
{

    public enum PARTICLE
    {
        /// <summary>
        /// Values start at 1, so default(PARTICLE) is 0. It matches no case and only gets the 200
        /// rate.
        /// </summary>
        END_TURN =1,
        CARD_RESOURCE,
        CARD_POWER,
        CARD_FASTATK,
        CARD_SLOWATK,
        CARD_TOUGHNESS,
        CARD_LOYALTY,
        CARD_GREY_LOYALTY,
        HANDCARD_LOYALTY,
        HERO_LOYALTY,
        MINICARD,
        HANDCARD,
        NODE_STRONGHOLD,
        NODE_RESOURCE,
        HANDCARD_RESOURCE_HAX,
        HERO_BUTTON,
        SHOP_BUTTON
    }

    /// <summary>
    /// The particle kind selects the full effect preset. HANDCARD emits at 75 per second and
    /// all others at 200.
    /// </summary>
    public static void SetupParticles(ParticleSystem ps,PARTICLE particle)
    {

        if (particle == PARTICLE.HANDCARD)
        {
            ps.emissionRate = 75;
        }
        else
        {
            ps.emissionRate = 200;
        }

        switch (particle)
        {
            // At 200 per second with a 1.6 second lifetime, END_TURN keeps about 320 particles
            // alive at once.
            case PARTICLE.END_TURN:
                ps.startSize = 2f;
                ps.startLifetime = 1.6f;
                break;
            // Most presets use a 0.4 second lifetime, about 80 particles alive at the 200 rate.
            case PARTICLE.CARD_RESOURCE:
                ps.startSize = 2f;
                ps.startLifetime = .4f;
                break;
            case PARTICLE.CARD_POWER:
                ps.startSize = 2f;
                ps.startLifetime = .4f;
                break;
            // The attack, toughness and hand-card loyalty kinds use the smaller 1.2 size.
            case PARTICLE.CARD_FASTATK:
                ps.startSize = 1.2f;
                ps.startLifetime = .4f;
                break;
            case PARTICLE.CARD_SLOWATK:
                ps.startSize = 1.2f;
                ps.startLifetime = .4f;
                break;
            case PARTICLE.CARD_TOUGHNESS:
                ps.startSize = 1.2f;
                ps.startLifetime = .4f;
                break;
            case PARTICLE.CARD_LOYALTY:
                ps.startSize = 2f;
                ps.startLifetime = .4f;
                break;
            case PARTICLE.CARD_GREY_LOYALTY:
                ps.startSize = 2f;
                ps.startLifetime = .4f;
                break;
            case PARTICLE.HANDCARD_LOYALTY:
                ps.startSize = 1.2f;
                ps.startLifetime = .4f;
                break;
            case PARTICLE.HERO_LOYALTY:
                ps.startSize = 2f;
                ps.startLifetime = .4f;
                break;
            case PARTICLE.MINICARD:
                ps.startSize = 3f;
                ps.startLifetime = 2f;
                break;
            // This preset has the largest size and longest life. At 75 per second for 3.5 seconds,
            // about 262 particles are alive at once.
            case PARTICLE.HANDCARD:
                ps.startSize = 5f;
                ps.startLifetime = 3.5f;
                break;

            case PARTICLE.NODE_RESOURCE:
                ps.startSize = 2f;
                ps.startLifetime = .4f;
                break;

            case PARTICLE.NODE_STRONGHOLD:
                ps.startSize = 2f;
                ps.startLifetime = .4f;
                break;
            case PARTICLE.SHOP_BUTTON:
                // The integer 3 converts implicitly to the float size.
                ps.startSize = 3;
                ps.startLifetime = 1f;
                break;
        }
    }
}
