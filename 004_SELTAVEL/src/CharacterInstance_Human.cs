/*
 * Base class for human characters: it keeps the model cast to CharacterModel_Human and puts the
 * model on or takes it off a horse anchor.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class CharacterInstance_Human : CharacterInstance
    {
        protected CharacterModel_Human humanModel;

        public override void Do_SetModel(CharacterModel characterModel)
        {
            base.Do_SetModel(characterModel);

            // The as cast yields null for a non-human model, and Do_StartRiding calls humanModel,
            // so riding needs a human model here.
            humanModel = characterModel as CharacterModel_Human;
        }
        public override void Do_StartBehaviour() { }

        public void Do_StartRiding(Transform horseAnchor)
        {
            CharacterModel.transform.parent = horseAnchor;
            // Zeroing local position and rotation places the rider exactly on the anchor.
            CharacterModel.transform.localPosition = Vector3.zero;
            CharacterModel.transform.localEulerAngles = Vector3.zero;

            humanModel.Do_StartRiding();
        }

        public void Do_StopRiding()
        {
            CharacterModel.transform.parent = null;
            CharacterModel.Do_ResetCharacter();
        }
    }
}
