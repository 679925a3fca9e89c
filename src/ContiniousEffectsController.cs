/*
 * Runs the active SimpleEndlessEffect assets as one shared list. Each PlayerStats.playerUpdate
 * tick calls Execute on every listed effect. Any effect that then reports IsComplete gets Exit,
 * raises OnCompleteEffect and is queued in _listToRemove. The queue is only drained after the
 * loop, through RemoveEffect, which raises OnRemoveEffect. AddEffect ignores an effect whose
 * instance ID is already listed, so each asset runs at most once at a time.
 */
using System;
using System.Collections.Generic;
using GALMEZA.Patterns;
using GALMEZA.Reusable.Scriptable.Powerups;

public class ContiniousEffectsController : ScriptableSingleton<ContiniousEffectsController>
{

    public Action<SimpleEndlessEffect> OnAddEffect;
    public Action<SimpleEndlessEffect> OnRemoveEffect;
    public Action<SimpleEndlessEffect> OnCompleteEffect;
    /// <summary>
    /// Only AddEffect adds to this list, and it rejects repeated instance IDs, so every entry is a
    /// distinct asset.
    /// </summary>
    List<SimpleEndlessEffect> _effects = new List<SimpleEndlessEffect>();
    /// <summary>
    /// Holds effects that finished during the current UpdateEffects pass. It is emptied at the end
    /// of that same pass.
    /// </summary>
    List<SimpleEndlessEffect> _listToRemove = new List<SimpleEndlessEffect>();

    public void AddEffect(SimpleEndlessEffect effect)
    {
        // Matching is by instance ID only. Applying an asset that is already running adds nothing
        // and raises no OnAddEffect.
        if (!IsAlreadyAdded(effect, effect.GetInstanceID()))
        {
            _effects.Add(effect);
            RaiseOnAddEffect(effect);
        }
    }

    public void RemoveEffect(SimpleEndlessEffect effect)
    {
        _effects.Remove(effect);
        // OnRemoveEffect is raised even when the effect was not in the list.
        RaiseOnRemoveEffect(effect);
    }

    public List<SimpleEndlessEffect> GetEffects(int instanceID)
    {
        // Returns a new list, so callers cannot change _effects through it. Since IDs are unique
        // here, it holds zero or one effect.
        var list = new List<SimpleEndlessEffect>();
        foreach (var effect in _effects)
        {
            if (effect.GetInstanceID() == instanceID)
            {
                list.Add(effect);
            }
        }
        return list;
    }

    void RemoveCompletedEffects()
    {
        if (_listToRemove.Count == 0)
            return;
        foreach (var effect in _listToRemove)
        {
            RemoveEffect(effect);
        }
        _listToRemove.Clear();
    }

    public bool IsAlreadyAdded(SimpleEndlessEffect effectType, int instanceID)
    {
        return _effects.Exists(eff => eff.GetInstanceID() == instanceID);
    }

    void OnEnable()
    {
        // Ticks come from the player's update event, and only while this asset is enabled.
        PlayerStats.playerUpdate += Update;
    }

    void OnDisable()
    {
        PlayerStats.playerUpdate -= Update;
    }

    protected void Update()
    {
        UpdateEffects();
    }

    void UpdateEffects()
    {
        // Completed effects are removed only after the loop. Removing one inside the loop would
        // shift later indices and skip the next effect.
        for (int i = 0; i < _effects.Count; i++)
        {
            _effects[i].Execute();
            if (_effects[i].IsComplete)
            {
                _effects[i].Exit();
                RaiseOnCompleteEffect(_effects[i]);
                _listToRemove.Add(_effects[i]);
            }
        }
        RemoveCompletedEffects();
    }
    #region Events
    void RaiseOnAddEffect(SimpleEndlessEffect effect)
    {
        if (OnAddEffect != null)
            OnAddEffect(effect);
    }

    void RaiseOnRemoveEffect(SimpleEndlessEffect effect)
    {
        if (OnRemoveEffect != null)
            OnRemoveEffect(effect);
    }

    void RaiseOnCompleteEffect(SimpleEndlessEffect effect)
    {
        if (OnCompleteEffect != null)
            OnCompleteEffect(effect);
    }
    #endregion
}
