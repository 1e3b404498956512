/*
 * Sends a miner that can work and has mine priority to a mine, while going outside is allowed.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGoMine : AiRule
    {
        Priority mPriority;

        public AiRuleGoMine(Priority priority)
        {
            mPriority = priority;
        }

        public override bool update(Character character)
        {
            if (character.hasFlag(Specialization.FlagMiner) && canWork(character) && hasMinePriority(character))
            {
                if( Singleton<SecurityManager>.getInstance().isGoingOutsideAllowed() ) {
                    bool highPriorityOnly = Priority.HighPriorityOnly == mPriority;
                    // If the mine type allows 4 users, All and HighPriorityOnly pass 3 to findMine
                    // and EmptyOnly passes 0.
                    int maximumUsers = Priority.EmptyOnly == mPriority ? 0 : TypeList<ModuleType, ModuleTypeList>.find<ModuleTypeMine>().getMaxUsers() - 1;
                    Module mineModule = Module.findMine(character, highPriorityOnly, maximumUsers);
                    if (null != mineModule)
                    {
                        return goTarget(character, new Target(mineModule) );
                    }
                }
            }

            return false;
        }
    }
}
