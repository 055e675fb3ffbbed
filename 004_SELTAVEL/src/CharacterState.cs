/*
 * Abstract base for character states that carry a dialogue and a finish action, with subclasses
 * supplying Do_StartBehaviour.
 */
using UnityEngine;
using System;
using MHUtils;

namespace SELTAVEL
{
    public abstract class CharacterState
    {
        protected Dialogue dialogue;

        protected Action onStateFinished;

        public CharacterState() { }
        public CharacterState(Dialogue dialogue, Action onStateFinished) { }

        public abstract void Do_StartBehaviour();
    }
}
