using System;
using System.Collections.Generic;

using Umi.RhinoServices.Buildings;

namespace Umi.RhinoServices.Validation.Rules
{
    /// <summary>
    /// Represents an implementation for a building validation rule with no state
    /// </summary>
    public abstract class StatelessBuildingValidationRule : IBuildingValidationRule 
    {
        /// <summary>
        /// Message to display when the console logs this rule
        /// </summary>
        public abstract string ConsoleMessage { get; }
        /// <summary>
        /// Message to display when this alert shows in an alert
        /// </summary>
        public abstract string InteractiveAlertMessage { get; }
        /// <summary>
        /// Title for the alert
        /// </summary>
        public abstract string InteractiveAlertTitle { get; }
        /// <summary>
        /// Verifies if a building is valid according to this rule
        /// </summary>
        /// <param name="building">Building to compare against</param>
        /// <returns>True if it passes this rule, false otherwise</returns>
        public abstract bool Accept(IUmiBuilding building);

        /// <summary>
        /// Called to fix a building if this rule fails and you opt to
        /// auto-fix the problem.
        /// WARNING: this doesn't update the parent building's rule list
        /// (thus causing the building to always be marked as invalid),
        /// you must manually update this using RecalculateValidationRules()
        /// </summary>
        public abstract void OnFailure();

        /// <summary>
        /// An == operator for this class instance
        /// </summary>
        /// <param name="rule1">First validation rule</param>
        /// <param name="rule2">Second validation rule</param>
        /// <returns>True if the two rules are the same type, false otherwise</returns>
        public static bool operator ==(StatelessBuildingValidationRule rule1, StatelessBuildingValidationRule rule2)
        {
            // EqualityComparer.Default returns true when both sides are null and false when only
            // one is, so neither side is dereferenced; otherwise it calls the Equals override
            // below. Comparing with == here would call this operator again and recurse.
            return EqualityComparer<StatelessBuildingValidationRule>.Default.Equals(rule1, rule2);
        }

        /// <summary>
        /// An != operator for this class instance
        /// </summary>
        /// <param name="rule1">First validation rule</param>
        /// <param name="rule2">Second validation rule</param>
        /// <returns>True if the two rules are not the same type, false otherwise</returns>
        public static bool operator !=(StatelessBuildingValidationRule rule1, StatelessBuildingValidationRule rule2)
        {
            // Defined through == so that both operators always give opposite answers.
            return !(rule1 == rule2);
        }

        /// <summary>
        /// Checks if this is the same type as the other object
        /// </summary>
        /// <param name="obj">Input object to compare this to</param>
        /// <returns>True if so, false otherwise</returns>
        public override bool Equals(object? obj)
        {
            // obj is typed as object here, so this is a reference check and does not call the
            // overloaded operator.
            if (obj == null)
            {
                return false;
            }
            if (obj is StatelessBuildingValidationRule rule && ReferenceEquals(rule, this))
            {
                return true;
            }
            // The runtime types must match exactly, so two separate instances of one rule type are
            // equal, but a subclass never equals its base type.
            return obj.GetType() == this.GetType();
        }

        /// <summary>
        /// Gets the hashcode for this type
        /// </summary>
        /// <returns>Hashcode based on the type of this object</returns>
        public override int GetHashCode()
        {
            // Equal rules share a type and therefore a hash, so a hash set or dictionary holds at
            // most one rule per type.
            return this.GetType().GetHashCode();
        }
    }
}
