/*
 * Copies this component's sector, fade time and post-load interactor into a new LoadChunkContext
 * and asks the world streamer to load that sector.
 */
using UnityEngine;


public class WorldChunkLoader : MonoBehaviour {

	public WorldSector sector;

	public Interactor postLoadInteractor;
	public float afterFadeTime = 0.4f;

	public void LoadChunk()
	{
		WorldStreaming.LoadChunkContext ctx;
		
		ctx = new WorldStreaming.LoadChunkContext();
		ctx.afterFadeTime = afterFadeTime;
		ctx.sector = sector;
		ctx.postLoad = postLoadInteractor;

		GameService.worldStreamer.LoadSector(ctx);
	}
}
