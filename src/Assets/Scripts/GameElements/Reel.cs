/*
 * Drives one slot-machine reel: a vertical strip of sprite objects, built from the machine config,
 * that scrolls down in FixedUpdate and stops at a chosen offset. InitReel builds and shuffles the
 * strip once. Spin picks the stop offset, possibly nudged around the jackpot symbol, and resets
 * the state fields. UpdateSpin then runs a staged state machine on each physics step, until it
 * snaps the four tracked sprites into rows and clears _isSpinning. _symbolSequence is kept in the
 * same order as _reelSprites, so symbol queries and pulses map a row to the same index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Config;
using Assets.Helpers;
using Assets.Model.Enums;
using UnityEngine;
using Assets.Services;

public class Reel : MonoBehaviour
{
    public int ReelIndex;

    private List<Symbol> _symbolSequence;

    private int _minSymbolsPerSpin;
    private float _fieldSize;
    private float _fieldSizeHalf;

    /// <summary>
    /// Strip index of the sprite in the bottom visible row; it advances, wrapping around, as
    /// sprites leave the bottom.
    /// </summary>
    private int _startPoint;
    private float _hiddenSymbolY;

    private GameObject[] _reelSprites;    
    private bool _isStopping;
    private bool _isSpinning;
    private float _velocity;

    private int _currentSymbol;

    private int _endingSymbol;
    private int _maxSymbols;

    /// <summary>
    /// Stop state: 0 is full speed, 1 slows through _slowDownSpeeds, 2 and 3 hand over, 4 moves
    /// back up, and 5 snaps into rows and stops.
    /// </summary>
    private int _stage;
    private int _slowDownCurrentSpeed;
    private int[] _slowDownSpeeds;
    /// <summary>
    /// Stays 0 while spinning freely. Once the minimum count is reached it becomes 1 and grows with
    /// each wrap; it counts how many of the four tracked slots are taken from the target region
    /// ending at _nextItem.
    /// </summary>
    private int _stageSkip;
    private int _nextItem;
    private int _previousItem;
    private int _stageSkipUpdates;

    void Start()
    {
        InitReel();
    }

    private void InitReel()
    {
        var symbolDict = AssetBundleManagerLite.LoadAssets<Sprite>(GlobalSettings.Instance.CurrentMachineConfig.SymbolsBundle)
            .ToDictionary(s => s.name, v => v);

        Dictionary<int, int> reelConfig = null;
        // ReelIndex must be 0, 1 or 2 to pick a minimum count and a symbol config.
        switch (ReelIndex)
        {
            case 0:
                _minSymbolsPerSpin = GlobalSettings.Instance.CurrentMachineConfig.MinimumSpinsReelLeft;
                reelConfig = GlobalSettings.Instance.CurrentMachineConfig.SymbolsReelLeft;
                break;
            case 1:
                _minSymbolsPerSpin = GlobalSettings.Instance.CurrentMachineConfig.MinimumSpinsReelCenter;
                reelConfig = GlobalSettings.Instance.CurrentMachineConfig.SymbolsReelCenter;
                break;
            case 2:
                _minSymbolsPerSpin = GlobalSettings.Instance.CurrentMachineConfig.MinimumSpinsReelRight;
                reelConfig = GlobalSettings.Instance.CurrentMachineConfig.SymbolsReelRight;
                break;
        }
        var symbols = new List<int>();
        // The config maps a symbol id to its count, so {5:3, 12:1} yields 5, 5, 5, 12 before
        // shuffling.
        foreach (var key in reelConfig)
        {   
            symbols.AddRange(Enumerable.Repeat(key.Key, key.Value));
        }

        symbols.Shuffle();
        symbols.Shuffle2();

        _fieldSize = GlobalSettings.Instance.CurrentMachineConfig.ReelFieldSize / (float)GlobalSettings.Instance.DesignPixelsPerUnit;
        _fieldSizeHalf = _fieldSize / 2;

        _startPoint = 0;
        // With ReelFieldSize 200 and 100 design pixels per unit: field 2, half 1, visible rows at
        // y 1, 3 and 5, and the hidden y at 7, one row above the top.
        _hiddenSymbolY = _fieldSizeHalf + _fieldSize * 3;

        _reelSprites = new GameObject[symbols.Count];

        string name;
        SpriteRenderer spriteRenderer;
        AnimationClip pulseClip = CreatePulseAnimation();
        for (int index = 0; index < symbols.Count; index++)
        {
            name = GlobalSettings.Instance.CurrentMachineConfig.SymbolSprites[symbols[index]];
            _reelSprites[index] = new GameObject(name);

            spriteRenderer = _reelSprites[index].AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = UnityEngine.Object.Instantiate(symbolDict[name]);
            spriteRenderer.sortingLayerName = "Machine";
            Animation animation = _reelSprites[index].AddComponent<Animation>();
            animation.playAutomatically = false;
            animation.AddClip(pulseClip, "Pulse");

            _reelSprites[index].transform.SetParent(transform);            
            var y = index < 3 ? _fieldSizeHalf + _fieldSize * index : _hiddenSymbolY;
            _reelSprites[index].transform.localPosition = new Vector3(0f, y);
        }

        _symbolSequence = new List<Symbol>(symbols.Select(s => (Symbol) s));
    }

    AnimationClip CreatePulseAnimation()
    {
        Vector3 start = new Vector3(1, 1, 1);
        AnimationClip clip = new AnimationClip();

        // All three axes peak at 1.2, since compressPulse and expandPulse both equal 1 × 1.2.
        float normalPulse = 1.2f;
        float compressPulse = start.x * normalPulse;
        float expandPulse = start.y * normalPulse;

        // Legacy clip for the Animation component: the scale rises to the peak at 0.25 s and 0.75
        // s and returns to 1 at 0.5 s and 1 s.
        clip.legacy = true;
        clip.SetCurve(string.Empty, typeof(Transform), "localScale.x", new AnimationCurve(new Keyframe(0, start.x), new Keyframe(0.25f, compressPulse), new Keyframe(0.5f, start.x), new Keyframe(0.75f, compressPulse), new Keyframe(1, start.x)));
        clip.SetCurve(string.Empty, typeof(Transform), "localScale.y", new AnimationCurve(new Keyframe(0, start.y), new Keyframe(0.25f, expandPulse), new Keyframe(0.5f, start.y), new Keyframe(0.75f, expandPulse), new Keyframe(1, start.y)));
        clip.SetCurve(string.Empty, typeof(Transform), "localScale.z", new AnimationCurve(new Keyframe(0, start.z), new Keyframe(0.25f, normalPulse), new Keyframe(0.5f, start.z), new Keyframe(0.75f, normalPulse), new Keyframe(1, start.z)));

        return clip;
    }

    void FixedUpdate()
    {
        if (_isSpinning)
        {
            UpdateSpin();
        }
    }

    public void Spin(int winningSymbolId, int winningSymbolSpot, int currentBetIndex, int maxBetIndex, int activeSpots)
    {
        _isStopping = false;

        var velocity = 85f;
        var v = velocity;
        if (v > 100)
        {
            v = 100;
        }
        // Speed is a distance per physics step in world units: 85 design pixels is 0.85 at 100
        // pixels per unit.
        _velocity = v / GlobalSettings.Instance.DesignPixelsPerUnit;

        _currentSymbol = 0;

        // -1 means no win, so the stop offset is random; otherwise the strip is searched so the
        // winning symbol lands in the given spot.
        if (winningSymbolId == -1)
        {
            _endingSymbol = 4 + RandomHelper.RandomNumber(_reelSprites.Length - 8);
        }
        else
        {
            _endingSymbol = FindWinningSymbol(winningSymbolId, winningSymbolSpot);
        }

        _endingSymbol = MoveJackpot(_endingSymbol, currentBetIndex, maxBetIndex, activeSpots);

        if (_endingSymbol > _reelSprites.Length)
        {
            _endingSymbol = _reelSprites.Length;
        }
        // Symbols that must pass before the slowdown starts: a minimum of 20 plus an offset of 10
        // gives 30.
        _maxSymbols = _minSymbolsPerSpin + _endingSymbol;

        _stage = 0;
        _slowDownCurrentSpeed = 0;
        // Nine per-step speeds in design pixels; their sum, 100, is the distance covered while
        // slowing.
        _slowDownSpeeds = new[] { 60, 20, 10, 6, 3, 1, 0, 0, 0 };
        _stageSkip = 0;
        _nextItem = 0;
        _previousItem = 0;
        _stageSkipUpdates = 0;
        _isSpinning = true;
    }

    private int MoveJackpot(int curSym, int currentBetIndex, int maxBetIndex, int activeSpots)
    {
        // At the maximum bet the stop offset is never moved.
        if (currentBetIndex == maxBetIndex)
        {
            return curSym;
        }

        // The sprite name of symbol id 12 marks the jackpot on the strip.
        var jackpotName = GlobalSettings.Instance.CurrentMachineConfig.SymbolSprites[12];
        var index = _startPoint + _minSymbolsPerSpin + curSym;

        int randomSymbol = MoveJackpotInternal(curSym, currentBetIndex, maxBetIndex, index, jackpotName);
        // The landing index is checked first, then index+1 when two or more spots are active, then
        // index-1 when three are; checking stops at the first jackpot found.
        if (randomSymbol == -1 && activeSpots >= 2)
        {
            randomSymbol = MoveJackpotInternal(curSym, currentBetIndex, maxBetIndex, index + 1, jackpotName);
        }
        if (randomSymbol == -1 && activeSpots == 3)
        {
            randomSymbol = MoveJackpotInternal(curSym, currentBetIndex, maxBetIndex, index - 1, jackpotName);
        }
        return (randomSymbol == -1) ? curSym : randomSymbol;
    }

    private int MoveJackpotInternal(int curSym, int currentBetIndex, int maxBetIndex, int currentIndex, string jackpotName)
    {
        if (_reelSprites[currentIndex % _reelSprites.Length].name == jackpotName)
        {
            // The range passed grows with the bet gap, e.g. a maximum index of 4 and a current
            // index of 1 give 6. Any nonzero draw shifts the offset by 4. A return of -1 means no
            // jackpot at that index.
            var randomValue = RandomHelper.RandomNumber(maxBetIndex*2 - currentBetIndex*2);
            if (randomValue != 0)
            {
                return curSym + 4;
            }
            else
            {
                return curSym;
            }
        }
        return -1;
    }

    private int FindWinningSymbol(int symbolId, int spot)
    {
        // Spot is 1-based. With start 0, minimum 20 and spot 2, the search starts at 25, and a
        // match at 27 returns 27-20-1 = 6. The loop ends only when a sprite with the symbol's name
        // is found.
        spot--;
        var symbolName = GlobalSettings.Instance.CurrentMachineConfig.SymbolSprites[symbolId];
        var index = _startPoint + _minSymbolsPerSpin + 4 + spot;
        while (_reelSprites[index % _reelSprites.Length].name != symbolName)
        {
            index++;
        }
        return index - _startPoint - _minSymbolsPerSpin - spot;
    }

    private void UpdateSpin()
    {
        // Full speed is reapplied on every step while in stage 0.
        if (_stage == 0)
        {
            var velocity = 85f;
            var v = velocity;
            if (v > 100)
            {
                v = 100;
            }
            _velocity = v / GlobalSettings.Instance.DesignPixelsPerUnit;
        }

        var moveToStart = false;

        var e = _startPoint + 4;
        var indexes = new int[4];
        var idx = 0;

        // The first 4-_stageSkip tracked slots are consecutive strip indexes starting at
        // _startPoint.
        for (var i = _startPoint; idx < (4 - _stageSkip); i++)
        {
            indexes[idx] = i;
            idx++;
        }

        if (_stageSkip > 0)
        {
            // The remaining _stageSkip slots take the indexes ending at _nextItem: with _stageSkip
            // 2 and _nextItem 30, slots 2 and 3 get 29 and 30.
            for (var i = 0; 4 - _stageSkip + i < 4; i++)
            {
                indexes[4 - _stageSkip + i] = _nextItem - (_stageSkip - 1) + i;
            }
            _stageSkipUpdates += 1;
        }
        else
        {
            _nextItem = e;
        }

        foreach (var entry in indexes)
        {
            MoveY(_reelSprites[entry % _reelSprites.Length].transform, -_velocity);
            // A sprite that drops below the bottom row's lower edge is parked at the hidden y, and
            // the bottom index advances. Wrapping stops once all four slots come from the target
            // region.
            if (_reelSprites[entry % _reelSprites.Length].transform.localPosition.y <= -_fieldSizeHalf && _stageSkip < 4)
            {
                SetY(_reelSprites[entry % _reelSprites.Length].transform, _hiddenSymbolY);
                _startPoint++;
                moveToStart = true;
                if (_startPoint >= _reelSprites.Length)
                {
                    _startPoint = 0;
                }

                _currentSymbol++;
                if (_stageSkip > 0)
                {
                    _stageSkip += 1;

                    _nextItem += 1;
                    _previousItem = _nextItem - 1;
                }
                else
                {
                    _previousItem = e - 1;
                }
            }

            // Reaching the minimum count makes the strip jump ahead: the next sprite brought in
            // becomes _startPoint-1+_endingSymbol. The counter is raised by the offset minus 3, so
            // 20 with offset 10 becomes 27, and three more wraps reach _maxSymbols of 30.
            if (_currentSymbol >= _minSymbolsPerSpin && _stageSkip == 0)
            {
                _stageSkip = 1;
                _nextItem = (_startPoint - 1 + _endingSymbol)%_reelSprites.Length;
                _currentSymbol += _endingSymbol - 3;
            }

            if (_currentSymbol == _maxSymbols - 1 && _stage == 0)
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlaySound(SoundType.StopReel);
                }
            }

            if (_currentSymbol >= _maxSymbols && _stage == 0)
            {
                _velocity = _reelSprites[indexes[1]%_reelSprites.Length].transform.localPosition.y - _fieldSizeHalf;
                _stage = 1;
            }

            // Stage 2 becomes 3 on the step after the slowdown ends, and 3 becomes 4 further down
            // in that same step.
            if (_stage == 2)
            {
                _stage = 3;
            }

            // Stage 4 ends once the bottom tracked sprite rises above the bottom row's center.
            if (_stage == 4 && entry == indexes[0])
            {
                if (_reelSprites[entry % _reelSprites.Length].transform.localPosition.y > _fieldSizeHalf)
                {
                    _stage = 5;
                }
            }

            // The top tracked sprite is held at the hidden y while the strip moves up.
            if (_stage == 4 && entry == indexes[3])
            {
                if (_reelSprites[entry % _reelSprites.Length].transform.localPosition.y > _hiddenSymbolY)
                {
                    SetY(_reelSprites[entry % _reelSprites.Length].transform, _hiddenSymbolY);
                }
            }
        }
        if (moveToStart)
        {
            // Places the incoming sprite exactly one row above the previous one, so the strip has
            // no gap whatever overshoot the move left.
            SetY(_reelSprites[_nextItem % _reelSprites.Length].transform, _reelSprites[_previousItem % _reelSprites.Length].transform.localPosition.y + _fieldSize);
        }

        if (_stage == 1)
        {
            _isStopping = true;
            // The post-increment walks one entry per step; after the ninth entry, stage 2 begins.
            _velocity = _slowDownSpeeds[_slowDownCurrentSpeed++]/(float)GlobalSettings.Instance.DesignPixelsPerUnit;
            if (_slowDownCurrentSpeed >= _slowDownSpeeds.Length)
            {
                _stage = 2;
            }
        }

        if (_stage == 3)
        {
            _stage = 4;
            // The negative velocity moves the sprites up by 10 design pixels per step, a bounce
            // back after the stop.
            _velocity = -10/(float)GlobalSettings.Instance.DesignPixelsPerUnit;
        }

        if (_stage == 5)
        {
            // The bottom tracked sprite becomes the new bottom row, and each tracked sprite is set
            // to the center of row entry-_startPoint.
            _startPoint = indexes[0];
            foreach (var entry in indexes)
            {
                SetY(_reelSprites[(entry) % _reelSprites.Length].transform, _fieldSizeHalf + _fieldSize * (entry - _startPoint));    
            }            
            _isSpinning = false;
        }
    }

    /// <summary>
    /// Coroutine helper: yielding it waits one frame at a time until the reel has stopped.
    /// </summary>
    public IEnumerator IsSpinning()
    {
        while (_isSpinning)
        {
            yield return null;
        }
    }

    public IEnumerator IsNotStoppingYet()
    {
        while (!_isStopping)
        {
            yield return null;
        }
    }

    public Symbol GetSymbolAtPosition(int pos)
    {
        // Row 0 is the bottom visible row; the index wraps around the strip.
        var index = (_startPoint + pos) % _symbolSequence.Count;
        var result = _symbolSequence[index];
        return result;
    }

    public Symbol[] GetAllVisibleSymbols()
    {
        Symbol[] items =
        {
            GetSymbolAtPosition(0),
            GetSymbolAtPosition(1),
            GetSymbolAtPosition(2)
        };
        return items;
    }

    public void Pulse(int pos)
    {
        var index = (_startPoint + pos) % _symbolSequence.Count;
        Animation animation = _reelSprites[index].GetComponent<Animation>();
        animation.Play("Pulse");
    }

    public void PulseStop()
    {
        for (int i = 0; i < 3; i++)
        {
            var index = (_startPoint + i) % _symbolSequence.Count;
            Animation animation = _reelSprites[index].GetComponent<Animation>();

            if(animation.isPlaying)
            {
                animation.Stop("Pulse");
            }
            // Scale is set back to 1 in x and y whether or not the pulse was playing.
            _reelSprites[index].transform.localScale = new Vector3(1, 1);
        }
    }

    private void SetY(Transform transform, float y)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, y);
    }

    private void MoveY(Transform transform, float y)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + y);
    }
}
