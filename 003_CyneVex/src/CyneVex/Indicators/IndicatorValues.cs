using System; 
using System.Collections.Generic; 

namespace CyneVex.Indicators
{
    /// <summary>
    /// Values for a field in a Performance Report to be rendered in the GUI
    /// </summary>
    public class IndicatorValues
	{

        public IndicatorValues()
        {
        }

        /// <summary>
        /// Public field that starts empty and is never null.
        /// </summary>
        public List<Single> Value = new List<Single>();

        public RenderType TypeToRender;
	
	}
}
