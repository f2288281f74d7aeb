// Stand-in for the maker's quest framework (PriveLio.Quest, QuestManager): QuestManager keeps the
// registered quests; a quest already achieved by the saved progress is marked so, the others track
// until their State becomes ACHIEVED, which raises OnAchievedQuest as a coroutine of its handler.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio
{
    public abstract class Quest
    {
        public enum STATE { TRACKING, ACHIEVED }

        STATE state;

        public STATE State
        {
            get { return state; }
            set
            {
                bool achieved = value == STATE.ACHIEVED && state != STATE.ACHIEVED;
                state = value;
                if (achieved) QuestManager.Achieved(this);
            }
        }

        public abstract string ID { get; }
        public abstract string Title { get; }
        public abstract string RewardItemName { get; }
        public abstract int RewardCount { get; }

        protected abstract bool IsAchieved { get; }

        internal bool Achieved { get { return IsAchieved; } }

        internal void MarkAchieved() { state = STATE.ACHIEVED; }

        public abstract void BeginTracking();
        public abstract void EndTracking();
    }

    public static class QuestManager
    {
        static readonly List<Quest> quests = new List<Quest>();
        static MonoBehaviour runner;

        public static event Func<Quest, IEnumerator> OnAchievedQuest;

        static QuestManager()
        {
            EngineHost.Resetting += () =>
            {
                foreach (var q in quests) if (q.State != Quest.STATE.ACHIEVED) q.EndTracking();
                quests.Clear();
                OnAchievedQuest = null;
                runner = null;
            };
        }

        public static IList<Quest> Quests { get { return quests.AsReadOnly(); } }

        public static void Register(Quest quest)
        {
            if (quest.Achieved) quest.MarkAchieved();
            else quest.BeginTracking();
            quests.Add(quest);
        }

        internal static void Achieved(Quest quest)
        {
            if (!quests.Contains(quest)) return;
            quest.EndTracking();
            if (OnAchievedQuest == null) return;
            foreach (Func<Quest, IEnumerator> handler in OnAchievedQuest.GetInvocationList())
            {
                var owner = handler.Target as MonoBehaviour;
                if (owner == null)
                {
                    if (runner == null) runner = new GameObject("QuestManager").AddComponent<MonoBehaviour>();
                    owner = runner;
                }
                owner.StartCoroutine(handler(quest));
            }
        }
    }
}
