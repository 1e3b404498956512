/*
 * Pushes an exterior character that is not waiting for an airlock away from crowding. A
 * construction closer than 1.5 times its radius sends it to a navigation node beyond that
 * construction. Failing that, a character within 2 units sends it to a node near a random point
 * around the other character. Either walk claims the update.
 */
using UnityEngine;

namespace Planetbase
{
    public class AiRuleGetOutOfTheWay : AiRule
    {
        public AiRuleGetOutOfTheWay()
        {
        }
        
        public override bool update( Character character )
        {
            if( Location.Exterior == character.getLocation() && false == character.isWaitingForAirlock() )
            {
                Construction nearestConstruction = Construction.findNearestConstruction( character.getPosition() );
                if( null != nearestConstruction )
                {
                    // Radius 4 gives a minimum of 6, compared squared against 36, so a character 5
                    // units away (25) is moved.
                    float minimumDistance = nearestConstruction.getRadius() * 1.5f;
                    float distance = (nearestConstruction.getPosition() - character.getPosition()).sqrMagnitude;
                    if( distance < minimumDistance * minimumDistance ) {
                        // Walk away from currently blocking item
                        Vector3 direction = (character.getPosition() - nearestConstruction.getPosition()).normalized;
                        // The escape point lies on the line from the construction through the
                        // character at twice the minimum distance: 12 units out for radius 4. A
                        // small MathUtil.randFlatVector offset of 0.5 is then added. If no node is
                        // found, the character check below still runs.
                        NavigationNode escapeNode = NavigationGraph.getExterior().findNearestNode(nearestConstruction.getPosition() + direction * minimumDistance * 2.0f, 0);
                        if( null != escapeNode ) {
                            Vector3 newPosition = escapeNode.getPosition();
                            newPosition += MathUtil.randFlatVector( 0.5f );
                            character.startWalking( new Target( newPosition, Location.Exterior ) );
                            return true;
                        }
                    }
                }

                Character nearestCharacter = Character.findNearestCharacter( character );
                if( null != nearestCharacter )
                {
                    float personalSpace = 2.0f;
                    float distance = (nearestCharacter.getPosition() - character.getPosition()).sqrMagnitude;
                    if( distance < personalSpace * personalSpace )
                    {
                        // A near-zero random vector is replaced by Vector3.one so Normalize has a
                        // usable direction.
                        Vector3 avoidanceDirection = new Vector3( Random.Range( -1.0f, 1.0f ), 0.0f, Random.Range( -1.0f, 1.0f ) );
                        if( avoidanceDirection.sqrMagnitude < 0.01f )
                        {
                            avoidanceDirection = Vector3.one;
                        }
                        avoidanceDirection.Normalize();
                        // The point is 3 units from the other character, not from this one, and is
                        // snapped to the nearest exterior node.
                        NavigationNode avoidanceTarget = NavigationGraph.getExterior().findNearestNode( nearestCharacter.getPosition() + avoidanceDirection * 3.0f, 0 );
                        if( null != avoidanceTarget ) {
                            Vector3 newPosition = avoidanceTarget.getPosition();
                            character.startWalking( new Target( newPosition, Location.Exterior ) );
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
