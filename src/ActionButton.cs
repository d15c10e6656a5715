using System;
using System.Diagnostics.CodeAnalysis;
using torneTec.HostCoreServer.DataModelActions;
using torneTec.HostCoreServer.HWSystem;

namespace torneTec.HostCoreServer.HWSystem.Plugin
{
    /// <summary>
    /// Class for the insertion of an action button to the Datamodelnode.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="The code fragment belongs to a collection of patterns which help to create various modul plugins.")]
    internal class ActionButton
    {
        // The arguments of the event are the datamodel event name and processor state requirement.
        private HWSystemEnableDataModelEvents eventArguments;

        /// <summary>
         /// Inserts the action button.
         /// <para>
         /// The inserted ConsistentValue is named by the given buttonName and also considered as an action button as ActionEvent is called when the Value is set regardless if it has been set from remote or locally
         /// </para>
         /// </summary>
         /// <param name="node">The node.</param>
         /// <param name="buttonName">The name for the new ConsistentValue.</param>
         /// <param name="OnButtonAction">The method to be called when the Value is set </param>
         /// <returns>the node with the consistent value as action button</returns>
         [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", Justification = "The ActionButton enters itself into the datamodel node.")]
        public static IConsistentNode Insert(IConsistentNode node, string buttonName, EventHandler<ActionEventArgs> OnButtonAction)
        {
            // A null node creates no value and subscribes no handler, so no button exists
            // afterwards.
            if (node != null)
            {
                // The instance is discarded on purpose. Construction alone adds the button value
                // to the node and hooks OnButtonAction to it.
                new ActionButton(node, buttonName, OnButtonAction);
                // The same node comes back, so several Insert calls can be nested. If the node
                // already contains a matching value, the new value and its handler are not added.
                return node;
            }
            else
            {
                // Callers that chain on the returned node get null back and must check it before
                // using it.
                return null;
            }
        }

        /// <summary>
        /// Inserts the action button.
        /// <para>
        /// The inserted ConsistentValue is named by the given buttonName and also considered as an action button as ActionEvent is called when the Value is set to true regardless if it has been set from remote or locally
        /// </para>
        /// <para>
        /// The button automatically resets itself to false after the custom action has been fired.
        /// </para>
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="buttonName">The name for the new ConsistentValue.</param>
        /// <param name="HWSystemDataModelEventType">The event name, for which the ActionEvent needs to be fired.</param>
        /// <param name="requiredProcessorState">The required ProcessorState, which is required for the ActionEvent.</param>
        /// <returns>the node with the consistent value as action button</returns>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", Justification = "The ActionButton enters itself into the datamodel node.")]
        public static IConsistentNode Insert(IConsistentNode node, string buttonName, string HWSystemDataModelEventType, ProcessorState requiredProcessorState)
        {
            // A null node creates no value and builds no event arguments, so the event type and
            // processor state are simply dropped.
            if (node != null)
            {
                // The new instance is never stored. It stays alive only through the handler it
                // subscribes to the value's ActionEvent, which is where eventArguments is read
                // later.
                new ActionButton(node, buttonName, HWSystemDataModelEventType, requiredProcessorState);
                // The same node comes back, so several Insert calls can be nested. If the node
                // already contains a matching value, the new value and its handler are not added.
                return node;
            }
            else
            {
                // Callers that chain on the returned node get null back and must check it before
                // using it.
                return null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionButton"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="buttonName">The name for the new ConsistentValue.</param>
        /// <param name="OnButtonAction">The method to be called when the Value is set.</param>
        private ActionButton(IConsistentNode node, string buttonName, EventHandler<ActionEventArgs> OnButtonAction)
        {
            // Create new
            IConsistentValue consistentValue = new ConsistentValue(buttonName, "", true, false, false, null);
            // add action to value and invoke the method at param OnButtonAction
            consistentValue.ActionEvent += new EventHandler<torneTec.HostCoreServer.DataModelActions.ActionEventArgs>(OnButtonAction);
            // Looks whether the consistent value within node collection already exists
            if (!node.Contains(consistentValue))
            {
                // if not then add new consitent value
                node.Add(consistentValue);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionButton"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="buttonName">The name for the new ConsistentValue.</param>
        /// <param name="HWSystemDataModelEventType">The event name, for which the ActionEvent needs to be fired.</param>
        /// <param name="requiredProcessorState">The required ProcessorState, which is required for the ActionEvent.</param>
        private ActionButton(IConsistentNode node, string buttonName, string HWSystemDataModelEventType, ProcessorState requiredProcessorState)
        {
            // create arguments for the custom action event.
            this.eventArguments = new HWSystemEnableDataModelEvents(HWSystemDataModelEventType, requiredProcessorState);

            // Create new
            IConsistentValue consistentValue = new ConsistentValue(buttonName, "", true, false, false, null);
            // add action to value
            consistentValue.ActionEvent += new EventHandler<torneTec.HostCoreServer.DataModelActions.ActionEventArgs>(this.HandleButtonAction);
            // Looks whether the consistent value within node collection already exists
            if (!node.Contains(consistentValue))
            {
                // if not then add new consitent value
                node.Add(consistentValue);
            }
        }

        /// <summary>
        /// Handles the button action.
        /// </summary>
        /// <param name="sender">The sender, maybe the button.</param>
        /// <param name="e">The <see cref="torneTec.HostCoreServer.DataModelActions.ActionEventArgs"/> instance containing the event data.</param>
        [Action(ActionTarget.FireAndForget)]
        private void HandleButtonAction(object sender, ActionEventArgs e)
        {
            // A sender that is not an IWorkingValue is ignored, so the action never fires and
            // nothing is reset.
            IWorkingValue value = sender as IWorkingValue;
            if (value != null)
            {
                // Value is unboxed straight to bool, so a value holding anything other than a
                // boolean throws here instead of being skipped.
                if ((bool)value.Value)
                {
                    // The custom action fires only once the value has been set to true, and it
                    // goes to the value's root, not to the node the button was added to, so every
                    // button shares the root's action handling.
                    value.Root.FireCustomAction(this.eventArguments);
                    // The reset comes after the action has fired. Setting Value raises ActionEvent
                    // again, and that second call lands here with false, so the true check above
                    // stops it from firing the action a second time.
                    value.Value = false;
                }
            }
        }
    }
}
