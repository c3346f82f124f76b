using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The phone's billing answers AutoControl by message ("index|1" paid, "index|0" not); the stand-in
/// store never pays, so a paid answer here comes only from the test's own call.
/// </summary>
public class AutoControlTests
{
	private readonly SharedState m_sharedState;
	private readonly GameObject m_autoControl;

	public AutoControlTests()
	{
		EngineHost.Reset();
		Game game = new GameObject("Game").AddComponent<Game>();
		game.enabled = false;
		m_sharedState = new GameObject("NewSharedState").AddComponent<SharedState>();
		m_autoControl = new GameObject("AutoControl");
		m_autoControl.AddComponent<AutoControl>();
		EngineHost.RunFrame();
	}

	[Fact]
	public void APaidPackCreditsItsGoldAndDiamonds()
	{
		int nGold = m_sharedState.PlayerGold.Get();
		int nDiamonds = m_sharedState.PlayerDiamonds.Get();

		m_autoControl.SendMessage("OnBillingResult", "001|1");

		Assert.Equal(nGold + 9999, m_sharedState.PlayerGold.Get());
		Assert.Equal(nDiamonds + 18, m_sharedState.PlayerDiamonds.Get());
	}

	[Fact]
	public void AnUnpaidAnswerCreditsNothing()
	{
		int nGold = m_sharedState.PlayerGold.Get();
		int nDiamonds = m_sharedState.PlayerDiamonds.Get();

		m_autoControl.SendMessage("OnBillingResult", "001|0");

		Assert.Equal(nGold, m_sharedState.PlayerGold.Get());
		Assert.Equal(nDiamonds, m_sharedState.PlayerDiamonds.Get());
	}
}
