#!/bin/sh
# test replacement for postinstall1.sh
