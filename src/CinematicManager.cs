using UnityEngine;

namespace LanvoRa
{
    /// <summary>
    /// Plays a level's or an elevator's cinematics, one animator state each.
    /// </summary>
    public class CinematicManager : MonoBehaviour
    {
        private Animator _anim;

        void Awake()
        {
            _anim = GetComponent<Animator>();
        }

        public void PlayCinematic(string cinematicName)
        {
            _anim.Play(cinematicName);
        }
    }
}
