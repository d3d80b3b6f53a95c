/*
 * Holds one video's fields and derives a display subtitle from its episode state. Series types
 * show a numbered episode, while variety and sport look up the current episode's title in the
 * episodes array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace WelneRix.models
{
    public class Video
    {
        public int id;
        public string title;
        public string image;
        public string type;
        public int episode_id;
        public int episodes_count;
        public JArray episodes;
        public string subtitle
        {
            get {
                if (type == "tv" || type == "cartoon")
                {
                    // episode_id counts from 0 here, so an episode_id of 2 yields 第3集.
                    return "第" + Convert.ToString(episode_id + 1) + "集";
                }
                else if(type == "variety" || type == "sport")
                {
                    if (episodes == null)
                    {
                        return null;
                    }

                    // Each element is cast to JObject and its id compared with episode_id; null is
                    // returned when none matches.
                    foreach(JObject episode in episodes)
                    {
                        if (episode_id == Convert.ToInt32(episode["id"]))
                        {
                            return Convert.ToString(episode["title"]);
                        }
                    }
                }

                return null;

            }
        }
         /// <summary>
         /// 当前节目集合里最前面的id
         /// </summary>
         /// <returns></returns>
        public Int32 FirstEpisodeId() {
            
            if (episodes == null)
            {
                return 0;
            }
            // Reads the id of the array's last element; 0 is returned only when episodes is null.
            return Convert.ToInt32(episodes.Last["id"]);
            
        }
        /// <summary>
        /// Performs the same lookup as the variety and sport branch of subtitle, but applies it
        /// whatever the type.
        /// </summary>
        public string SubTitleByEpisodeId()
        {
            if (episodes == null)
            {
                return null;
            }

            foreach (JObject episode in episodes)
            {
                if (episode_id == Convert.ToInt32(episode["id"]))
                {
                    return Convert.ToString(episode["title"]);
                }
            }

            return null;
        }

    }
}
