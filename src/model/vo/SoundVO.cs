/*
 * Describes a sound request by id. The constructor sets it to play once, with no fade and at full
 * volume 1, and leaves groupId null.
 */
namespace model.vo
{
    public class SoundVO
    {
        #region Public
        public SoundVO (string id)
        {
            this.id = id;
            this.loop = false;
            // A fadeTime of 0 means no fade. The property itself places no limit on the range of
            // fadeTime or volume.
            this.fadeTime = 0;
            this.volume = 1f;
        }

        public string id {
            get;
            set;
        }
        public bool loop{
            get;
            set;
        }
        public float fadeTime{
            get;
            set;
        }
        public string groupId{
            get;
            set;
        }
        public float volume{
            get;
            set;
        }
        #endregion
    }
}
