/*
 * States of a boss-rush stage button: locked, the playable current stage, won with tries left
 * (WIN, which level select names FINISH: one state), or finished with none left (disabled).
 */
public enum BossRushButtonState
{
	E_BRBS_LOCK,
	E_BRBS_CURRENT,
	E_BRBS_WIN,
	E_BRBS_FINISH = E_BRBS_WIN,
	E_BRBS_DISABLE,
}
