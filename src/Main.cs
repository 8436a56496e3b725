/*
 * Process entry point; passes the arguments to EntryPoint.Run, whose frame loop never returns.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

static class Program
{
	
	static void Main (string[] args)
	{
		SamuraiBeatdown.EntryPoint.Run(args);
	}
}
