/*
 * Two checks. The first starts HighscoreService.exe under mono on port 8790 as a child process and
 * collects its output lines. It triggers game over twice and expects exactly one uploaded line.
 * The second check tests the screen projection of a forward-looking camera, the once-a-second
 * timer and the loop of the animated gate model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Microsoft.DirectX;
using RocketRacer.Game;
using RocketRacer.Graphics;
using RocketRacer.Helpers;
using Xunit;

namespace RocketRacer.Tests
{
	/// <summary>
	/// The highscore upload (job 7) and the engine rules the game rests on (job 8).
	/// </summary>
	public class EngineTests
	{
		[Fact]
		public void GameOverUploadsTheHighscoreOnce()
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" +
				Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HighscoreService.exe") + "\" 8790");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			Process server = Process.Start(info);
			List<string> lines = new List<string>();
			server.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e)
			{
				if (e.Data != null)
					lock (lines)
						lines.Add(e.Data);
			};
			server.BeginOutputReadLine();
			try
			{
				// Tries up to 100 times at 100 ms, about ten seconds, until the service accepts a
				// TCP connection, so the upload does not run before the server listens; if it
				// never does, the loop just ends and the assertion fails.
				for (int i = 0; i < 100; i++)
					try
					{
						new TcpClient("localhost", 8790).Close();
						break;
					}
					catch (SocketException)
					{
						Thread.Sleep(100);
					}
				Player.Reset("Highscore Run");
				Player.score = 1234;
				Player.SetGameOverAndUploadHighscore();
				// A second call for the same game over must send nothing more; the assertion below
				// expects a single line.
				Player.SetGameOverAndUploadHighscore();
				for (int i = 0; i < 100 && lines.Count == 0; i++)
					Thread.Sleep(100);
				// After the first line arrives, it waits one more second so that a duplicate
				// upload would show up before the check.
				Thread.Sleep(1000);
				lock (lines)
					Assert.Equal(new string[] { "1234 Highscore Run" }, lines.ToArray());
			}
			finally
			{
				server.Kill();
				server.WaitForExit();
			}
		}

		[Fact]
		public void ProjectionFrameTimerAndAnimatedGate()
		{
			using (TestForm form = new TestForm(0))
			{
				GraphicForm.ViewMatrix = Matrix.LookAtLH(new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(0, 1, 0));
				Assert.Equal(new Point(512, 384), GraphicForm.Convert3DPointTo2D(new Vector3(0, 0, 500)));
				Assert.True(GraphicForm.IsInFrontOfCamera(new Vector3(0, 0, 500)));
				Assert.False(GraphicForm.IsInFrontOfCamera(new Vector3(0, 0, -500)));
				Point upRight = GraphicForm.Convert3DPointTo2D(new Vector3(100, 100, 500));
				Assert.True(upRight.X > 512 && upRight.Y < 384);

				// Brings the total to 999 within its second, e.g. 2500 + 499 = 2999, so the next 2
				// ms step crosses 3000 and the one after does not.
				ElapsedTime.Update(999 - ElapsedTime.MsTotal % 1000);
				Assert.False(ElapsedTime.EveryMs(1000));
				ElapsedTime.Update(2);
				Assert.True(ElapsedTime.EveryMs(1000));
				ElapsedTime.Update(2);
				Assert.False(ElapsedTime.EveryMs(1000));

				AnimatedModel gate = new AnimatedModel("GateArcade");
				Assert.True(gate.Valid);
				Assert.Equal("GateArcade.dds", gate.FirstMaterial.diffuseTexture.Filename);
				Assert.NotNull(gate.FirstMaterial.diffuseTexture.D3DTexture);
				// A cycle is 19200 ticks at 4800 a second; this gate's cycle starts 0.5 s in
				ElapsedTime.Update((6490 - ElapsedTime.MsTotal % 4000) % 4000);
				ElapsedTime.Update(20);
				gate.AnimateCustom(0);
				Assert.False(gate.IsAtAnimationFrame0(0));
				ElapsedTime.Update(1980);
				ElapsedTime.Update(20);
				gate.AnimateCustom(0);
				Assert.True(gate.IsAtAnimationFrame0(0));
			}
		}
	}
}
