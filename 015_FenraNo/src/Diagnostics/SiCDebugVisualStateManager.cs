using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using NLog;

namespace FenraNo.Diagnostics
{
public class SiCDebugVisualStateManager : System.Windows.VisualStateManager
{
	protected override bool GoToStateCore( System.Windows.FrameworkElement control, System.Windows.FrameworkElement stateGroupsRoot, string stateName, VisualStateGroup group, VisualState state, bool useTransitions )
	{
		bool retVal	= base.GoToStateCore( control, stateGroupsRoot, stateName, group, state, useTransitions );
		
		if( SiCLogger.IsDevelopmentLoggingEnabled == true )
		{	
			// Set trace level to low by default, these messages will be erinomous
			SiCDebugHelper.SetTraceLevel( this, SiEDebugReason.Debug );
			
			// Only trace if trace level is set to message instance level or above.
			if( SiCDebugHelper.GetTraceLevel( this ) <= SiEDebugReason.Debug )
			{
				StringBuilder stringBuilder = new StringBuilder( );
				stringBuilder.AppendFormat( "{0}: GotoState('{1}', '{2}') = {3} in Group '{4}'", SiCDebugHelper.IndentifyObject( control ), stateName, useTransitions, retVal, group.Name );
			
				// Include additional trace information if trace level is set ot slow.
				if( SiCDebugHelper.GetTraceLevel( this ) <= SiEDebugReason.Trace )
				{
					// output all groups and states, marking current state
					foreach( VisualStateGroup g in VisualStateManager.GetVisualStateGroups( stateGroupsRoot ) )
					{
						stringBuilder.AppendLine( );
						stringBuilder.Append( "  VisualStateGroup " );
						stringBuilder.Append( g.Name );
						stringBuilder.Append( ": " );
						string sep = "";
						foreach( VisualState s in g.States )
						{
							stringBuilder.Append( sep );
							sep = ", ";
							if( s == g.CurrentState )
							{
								stringBuilder.Append( '[' );
								stringBuilder.Append( s.Name );
								stringBuilder.Append( ']' );
							}
							else
							{
								stringBuilder.Append( s.Name );
							}
						}
					}
				} // if( SiCDebugHelper.GetTraceLevel( this ) <= SiEDebugReason.Trace )
				
				SiCDebugHelper.TraceWithSource( new SiCCallSiteInfo( ), this, "{0}", stringBuilder );
			} // if( SiCDebugHelper.GetTraceLevel( this ) <= SiEDebugReason.Debug )
		}
		
		return retVal;
	} // protected override bool GoToStateCore(...)
}

}
