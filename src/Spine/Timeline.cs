/*
 * Apply receives a skeleton, last and current time, an event list and an alpha.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public interface Timeline
    {
        void Apply(Skeleton skeleton, float lastTime, float time, List<Event> events, float alpha);
    }
}
